using System;

namespace DispManager.Components.Data
{
    /// <summary>
    /// Settings für den DIO-Handler.
    /// </summary>
    [Serializable]
    class DioHandlerSettings
    {
        /// <summary>
        /// Defaults: port COM9 and active; note DIOHandler uses its own COM6 default unless set.
        /// </summary>
        public DioHandlerSettings()
        {
            ComPort     = "COM9";
            Activated   = true;
        }

        /// <summary>
        /// Komport an dem ein Com-IO-Modul angeschlossen ist.
        /// </summary>
        public string ComPort { get; set; }

        /// <summary>
        /// Aktivierung, wenn TRUE.
        /// </summary>        
        public bool Activated { get; set; }
    }
}
