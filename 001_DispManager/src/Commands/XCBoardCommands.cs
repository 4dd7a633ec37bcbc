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

        static XCBoardCommands()
        {
            // Unlike CommunicationCommands, this label is a fixed German literal and is not read
            // from resources.
            _fileTimer = new RoutedUICommand("Datei Timer...", "FileTimer", typeof(XCBoardCommands));
        }


        public static RoutedUICommand FileTimer
        {
            get { return _fileTimer; }
        }
    }
}
