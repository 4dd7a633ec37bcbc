using System;

namespace Pelmeto.SXDisplay.SX502
{
    /// <summary>
    /// Converts text controls fitted for SX502 displaying.
    /// </summary>
    public static class SX502TextConverter
    {
        private const string CRLF = "\r\n"; 
        
        /// <summary>
        /// the original Text (as might be shown on display)
        /// </summary>
        public static string Text
        {
            get;
            private set;
        }

        /// <summary>
        /// the SX502 Text, that has been sent to the SX502
        /// </summary>
        public static string SX502Text
        {
            get;
            private set;
        }

        /// <summary>
        /// the cursor position in the SX502Text
        /// </summary>
        public static int CursorPosition
        {
            get;
            private set;
        }

        /// <summary>
        /// Converts the Text for SX502 displaying.
        /// </summary>
        public static void Convert(int cursorPos)
        {
            // Without a prior Convert(text, cursorPos) there is nothing to map, so the cursor
            // resets to 0.
            if(Text == null)
            {
                CursorPosition = 0;
                return;
            }

            int sx502CursorPos = cursorPos;

            // Each CRLF before the cursor is removed from SX502Text, so the cursor moves back two
            // per break: text "ab\r\ncd", cursor 5 gives 3.
            for (int nextCrLfPos = Text.IndexOf(CRLF, 0); nextCrLfPos >= 0; nextCrLfPos = Text.IndexOf(CRLF, nextCrLfPos + CRLF.Length))
            {
                if (nextCrLfPos < cursorPos)
                {
                    sx502CursorPos -= CRLF.Length;
                }
            }

            CursorPosition = sx502CursorPos;
        }

        /// <summary>
        /// Converts the Text og SX502 displaying.
        /// </summary>
        public static void Convert(string text, int cursorPos)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // Text is stored before the cursor pass, which reads it from the static property.
            Text = text;
            SX502Text = text.Replace(CRLF, "");

            Convert(cursorPos);
        }
    }
}
