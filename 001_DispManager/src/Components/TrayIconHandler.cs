using System;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using H.NotifyIcon;
using DispManager.Commands;
using DispManager.TrayIcon;

namespace DispManager.Components
{
    /// <summary>
    /// Controls the icon in system status bar
    /// </summary>
    internal class TrayIconHandler
    {
        /// <summary>
        /// True from Tray until Untray; the Untray command is enabled only while this is set.
        /// </summary>
        public bool IsTrayIcon { get; private set; }

        public TrayIconHandler(TaskbarIcon tbIcon)
        {
            if (tbIcon == null)
                throw new ArgumentNullException("tbIcon");
            _tbIcon = tbIcon;
            // The binding is created here but takes effect only once AddCommandBindings attaches
            // it to a window.
            _untrayCmdBinding = new CommandBinding(DispManagerCommands.Untray,
                                                    HandleUntrayExecuted,
                                                    HandleUntrayCanExecute
                                                    );
            IsTrayIcon = false;
        }

        /// <summary>
        /// Adds appropriate command binding to the target window
        /// </summary>
        /// <param name="cmdBindingElement">Target window for appropriate command bindings</param>
        public void AddCommandBindings(Window cmdBindingElement)
        {
            if (cmdBindingElement == null)
                throw new ArgumentNullException("cmdBindingElement");
            // Calling this again with another window retargets the handler, but the binding also
            // stays on the earlier window.
            _targetWnd = cmdBindingElement;
            cmdBindingElement.CommandBindings.Add(_untrayCmdBinding);
        }

        /// <summary>
        /// Sets the target window to the system status bar
        /// </summary>
        /// <param name="untrayState">The WindowState the target window shall return to after DoubleClick on the Tray-Icon</param>
        public void ToTray(WindowState untrayState = WindowState.Normal)
        {
            // Does nothing until AddCommandBindings has supplied a window.
            if (_targetWnd == null)
                return;
            Tray(untrayState);
        }

        /// <summary>
        /// Handles the execution of dispManagerCommand "Untray"
        /// </summary>
        /// <param name="sender">target window</param>
        /// <param name="e">event parameters</param>
        private void HandleUntrayExecuted(object sender,
                                         ExecutedRoutedEventArgs e
                                         )
        {
            Untray();
        }

        /// <summary>
        /// Handles the invocation of dispManagerCommand "Untray"
        /// </summary>
        /// <param name="sender">target window</param>
        /// <param name="e">event parameters</param>
        private void HandleUntrayCanExecute(object sender,
                                           CanExecuteRoutedEventArgs e
                                           )
        {
            e.CanExecute = _targetWnd != null && IsTrayIcon;
        }
 
        /// <summary>
        /// Switches the state of the target window from minimized to normalized
        /// </summary>
        private void Untray()
        {
            IsTrayIcon = false;
            _targetWnd.ShowInTaskbar = true;
            _targetWnd.Visibility = Visibility.Visible;
            // get back from Windows system tray
            Application.Current.Dispatcher.BeginInvoke
                (
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                           delegate()
                           {
                               // Queued at Background priority, so this runs after higher-priority
                               // dispatcher work from the visibility change above. It restores the
                               // state given to ToTray, not the state the window had before it was
                               // trayed.
                               _targetWnd.WindowState = _lastWndState;
                               _targetWnd.Activate(); 
                           }
                          )
                );
            _tbIcon.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Switches the state of the target window to the system bar
        /// </summary>
        /// <param name="untrayState">fallback state after untray</param>
        private void Tray(WindowState untrayState)
        {
            IsTrayIcon = true;
            _targetWnd.ShowInTaskbar = false;
            // Only the caller's choice is kept, so with the default argument a maximized window
            // comes back Normal.
            _lastWndState = untrayState;
            _targetWnd.WindowState = WindowState.Minimized;
            _targetWnd.Visibility = Visibility.Hidden;
            _tbIcon.Visibility = Visibility.Visible;
            var balloon = new TrayBalloon {BalloonText = _res.GetString("_trayBalloon.Text")};
            // The balloon closes after 5000 ms. Its text comes from the MainWindowRes key
            // "_trayBalloon.Text".
            _tbIcon.ShowCustomBalloon(balloon, PopupAnimation.Slide, 5000); 
        }

        //--------- fields --------
        private static ResourceManager _res = 
                        new ResourceManager("DispManager.Resources.LanguageResources.Local.MainWindowRes", 
                                            typeof(App).Assembly);

        private TaskbarIcon _tbIcon;
        private Window _targetWnd;
        private WindowState _lastWndState;
        private CommandBinding _untrayCmdBinding;
    }
}
