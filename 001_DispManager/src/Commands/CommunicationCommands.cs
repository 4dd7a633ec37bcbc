using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Resources;

namespace DispManager.Commands
{
    public static class CommunicationCommands
    {
        /// <summary>
        /// Sends a text to the connected YAPCS system
        /// </summary>
        private static RoutedUICommand _send;

        /// <summary>
        /// Receives the next text from the connected YAPCS system.
        /// </summary>
        private static RoutedUICommand _receive;

        /// <summary>
        /// Toggles the communication connection on and off.
        /// </summary>
        private static RoutedUICommand _toggleConnect;

        /// <summary>
        /// Invokes a call fix text for being sent from the PC to the YAPCS system.
        /// </summary>
        private static RoutedUICommand _callFixText;

        /// <summary>
        /// Opens a font chooser dialog box to configure the font attributes of the receive text window.
        /// </summary>
        private static RoutedUICommand _receiveFont;

        /// <summary>
        /// Opens a font chooser dialog box to configure the font attributes of the send text window.
        /// </summary>
        private static RoutedUICommand _sendFont;

        static ResourceManager _res;

        static CommunicationCommands()
        {
            // The base name must match the embedded resource in the App assembly. A failed lookup
            // here happens inside the type initializer, so it surfaces as a
            // TypeInitializationException on first use of any command.
            _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.CommunicationCommandsRes", typeof(App).Assembly);

            // Labels are resolved once, with the UI culture current at type initialization.
            // Changing the culture later does not relabel these commands.
            _send = new RoutedUICommand(_res.GetString("send_Text"), "Send", typeof(CommunicationCommands));
            _receive = new RoutedUICommand(_res.GetString("receive_Text"), "Receive", typeof(CommunicationCommands));
            _toggleConnect = new RoutedUICommand(_res.GetString("toggleConnect_Text"), "ToggleConnect", typeof(CommunicationCommands));
            _callFixText = new RoutedUICommand(_res.GetString("callFixText_Text"), "CallFixText", typeof(CommunicationCommands));
            _receiveFont = new RoutedUICommand(_res.GetString("receiveFont_Text"), "ReceiveFont", typeof(CommunicationCommands));
            _sendFont = new RoutedUICommand(_res.GetString("sendFont_Text"), "SendFont", typeof(CommunicationCommands));
        }


        public static RoutedUICommand Send
        {
            get { return _send; }
        }

        public static RoutedUICommand Receive
        {
            get { return _receive; }
        }

        public static RoutedUICommand ToggleConnect
        {
            get { return _toggleConnect; }
        }

        public static RoutedUICommand CallFixText
        {
            get { return _callFixText; }
        }

        public static RoutedUICommand ReceiveFont
        {
            get { return _receiveFont; }
        }

        public static RoutedUICommand SendFont
        {
            get { return _sendFont; }
        }
    }
}
