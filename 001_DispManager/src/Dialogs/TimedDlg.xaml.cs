using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for TimedDlg.xaml
    /// </summary>
    public partial class TimedDlg : Window
    {
        private static ResourceManager _res =
            new ResourceManager("DispManager.Resources.LanguageResources.Local.TimedDlgRes",
                                typeof(App).Assembly);

        /// <summary>
        /// The Timer we use to update the Window
        /// </summary>
        private DispatcherTimer _timer;
        
        /// <summary>
        /// The string used to format the remaining time. 
        /// </summary>
        private readonly string _timeRemaining;

        /// <summary>
        /// The original title of the dialog box.
        /// </summary>
        private string _origTitle;  //make it easy to restore the title

        /// <summary>
        /// The message to show the user.
        /// </summary>
        public string Message { get; set; }

        private MessageBoxImage _image;

        /// <summary>
        /// What image/icon to display to the user.
        /// </summary>
        public MessageBoxImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                ImageSource = CreateBitmapSource(_image);
            }
        }

        /// <summary>
        /// Seconds remaining.
        /// </summary>
        public int Seconds { get; set; }

        /// <summary>
        /// ImageSource for XAML binding.
        /// </summary>
        public BitmapSource ImageSource { get; private set; }

        /// <summary>
        /// Time of the last counted second.
        /// </summary>
        private DateTime _lastTime = new DateTime(1972, 12, 24);

        /// <summary>
        /// Always false. Mimics other dialogs.
        /// </summary>
        public bool EnableCancelBtn
        {
            get
            {
                // Bound to the Cancel button's IsEnabled. Together with a Stop command that can
                // never execute, this means Escape cannot dismiss the dialog.
                return false;
            }
        }

        /// <summary>
        /// Create a time  dialog.
        /// </summary>
        public TimedDlg()
        {
            InitializeComponent();
            // The Question icon is the default until Image is set.
            ImageSource = CreateBitmapSource(MessageBoxImage.Question);
            _timeRemaining = _res.GetString("msgTimeRemaining");
        }

        /// <summary>
        /// Window has been loaded. Get it ready to display.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            //save orginal title so we can add seconds to it.
            _origTitle = Title;
            UpdateTitle();

            //Create the timer if not already created
            if (null == _timer)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += Timer_Tick;
                _timer.Interval = TimeSpan.FromSeconds(.5); //check every half second.
                _timer.Start();
            }
        }

        /// <summary>
        /// User can always select OK for a timed dialog.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Command to close dialog box with true.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // On a modal window, setting DialogResult also closes it, which runs Window_Closing.
            DialogResult = true;
        }

        /// <summary>
        /// Never returns true since timed dialogs don't support a Cancel button.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Sets the result of this dialog box false.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }
  
        /// <summary>
        /// Takes a MessageBoxImage and converts it to an image for display.
        /// </summary>
        /// <param name="image">Enum from MessageBox</param>
        /// <returns>Bitmap Image</returns>
        private BitmapSource CreateBitmapSource(MessageBoxImage image)
        {
            Icon img;
            // In MessageBoxImage, Error, Hand and Stop share one value, as do Asterisk and
            // Information, and Exclamation and Warning. The first matching branch decides the
            // icon. None and undefined values give null, and then no icon is shown.
            if (image == MessageBoxImage.Asterisk)
                img = SystemIcons.Asterisk;
            else if (image == MessageBoxImage.Error)
                img = SystemIcons.Error;
            else if (image == MessageBoxImage.Exclamation)
                img = SystemIcons.Exclamation;
            else if (image == MessageBoxImage.Hand)
                img = SystemIcons.Hand;
            else if (image == MessageBoxImage.Information)
                img = SystemIcons.Information;
            else if (image == MessageBoxImage.Question)
                img = SystemIcons.Question;
            else if (image == MessageBoxImage.Stop)
                img = SystemIcons.Error;
            else if (image == MessageBoxImage.Warning)
                img = SystemIcons.Warning;
            else
                img = null;

            if (img == null)
                return null;

            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                                            img.Handle, 
                                            Int32Rect.Empty, 
                                            BitmapSizeOptions.FromEmptyOptions());

            return bitmapSource;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Lets the close go ahead, whether it comes from OK or from the timeout.
            e.Cancel = false;

            // Stops further ticks so that Close is not called again once the window is closing.
            _timer.Stop();
            _timer = null;
        }

        /// <summary>
        /// Called every half second to update the dialog box.
        /// Closes dialog box if timeout has happened.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // The timer ticks every half second, so each change of the wall-clock second is seen
            // at least once. A second tick within the same second is ignored, which makes Seconds
            // drop by about one per real second.
            if (now.Second != _lastTime.Second)
            {
                //save this second
                _lastTime = now;
                Seconds--;

                UpdateTitle();

                //run out of seconds
                if (Seconds <= 0)
                {
                    // This closes the dialog without setting DialogResult, so ShowDialog returns
                    // false on timeout and true only when OK was pressed.
                    Close();
                }
            }
        }

        /// <summary>
        /// Updates the title with the remaining time.
        /// </summary>
        private void UpdateTitle()
        {
            // With a format such as "{0} s left", a title of "Apply" and Seconds at 5, this gives
            // "Apply 5 s left".
            Title = _origTitle + " " + String.Format(_timeRemaining, Seconds);
        }

    }
}
