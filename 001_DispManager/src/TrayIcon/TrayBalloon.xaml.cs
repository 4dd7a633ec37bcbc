using System.Windows.Controls;

namespace DispManager.TrayIcon
{
    /// <summary>
    /// The balloon shown by the tray icon when the main window goes to the tray.
    /// </summary>
    public partial class TrayBalloon : UserControl
    {
        public TrayBalloon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text of the balloon.
        /// </summary>
        public string BalloonText
        {
            get { return balloonText.Text; }
            set { balloonText.Text = value; }
        }
    }
}
