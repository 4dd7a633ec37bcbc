using System;

namespace DispManager.Communication
{
    /// <summary>
    /// Ergebnis der Auftragsausführung.
    /// </summary>
    public class ComJobResult
    {
        /// <summary>
        /// Ergebniscode.
        /// </summary>
        public ComJobResultCode Code { get; private set; }

        /// <summary>
        /// Detailniertere Beschreibung.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Klassenkonstruktor.
        /// </summary>
        /// <param name="code">Ergbnis-Code.</param>
        /// <param name="message">Detailierte Beschreibung.</param>
        /// <exception cref="ArgumentNullException">Bei <paramref name="message"/> == NULL.</exception>
        public ComJobResult(ComJobResultCode code, string message)
        {
            // Message must not be null; use an empty string for none.
            if(message == null)
                throw new ArgumentNullException("message");
            Code = code;
            Message = message;
        }
    }
}
