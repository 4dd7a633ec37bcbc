/*
 * Defines two routed commands, FileTimer and ExtSerPort, created once in the static constructor
 * and exposed through read-only properties. Their display texts are fixed literals rather than
 * resource lookups.
 */
using System.Windows.Input;
using System.Resources;

namespace DispManager.Commands
{
    public static class XCBoardCommands
    {
        /// <summary>
        /// To invoke the datafile timer.
        /// </summary>
        private static RoutedUICommand _fileTimer;

        /// <summary>
        /// To configure the external serial port.
        /// </summary>
        private static RoutedUICommand _extSerPort;

        static XCBoardCommands()
        {
            // The first argument is the menu text, the second the command name, and the third the
            // owning type.
            _fileTimer = new RoutedUICommand("Datei Timer...", "FileTimer", typeof(XCBoardCommands));
            _extSerPort = new RoutedUICommand("Externe serielle Schnittstelle...", "ExtSerPort", typeof(XCBoardCommands));
        }


        public static RoutedUICommand FileTimer
        {
            get { return _fileTimer; }
        }

        public static RoutedUICommand ExtSerPort
        {
            get { return _extSerPort; }
        }
    }
}
