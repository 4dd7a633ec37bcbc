/*
 * Starts the WPF application behind a splash screen and turns unhandled exceptions into a modal
 * ErrorWindow followed by shutdown. Application_Startup wires one handler for exceptions on the UI
 * dispatcher and one for the whole AppDomain. The AppDomain handler reposts itself to the
 * dispatcher when it is raised on another thread.
 */
using System;
using System.Windows;
using System.Resources;
using System.Windows.Threading;

using DispManager.Diagnostics;
using DispManager.SplashScreen;

namespace DispManager
{
    public partial class App : Application
    {
        #region members

        public static ResourceManager Resx = new ResourceManager("DispManager.Properties.Resources", typeof(App).Assembly);

        private ISplashScreen _splashScreen;

        #endregion members

        #region custom method overrides

        /// <summary>
        /// Behandelt Startup-Routine (Splash-Screen-Anzeige).
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _splashScreen = SplashScreenManager.CreateSplashScreen();
            // Blocks startup until the splash screen signals that its fade-in has finished.
            _splashScreen.FadingInCompleted.WaitOne();
        }

        #endregion custom method overrides

        #region EventHandlers

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += HandleApplicationException;
            AppDomain.CurrentDomain.UnhandledException += HandleAppDomainException;
        }

        private void HandleApplicationException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var errorWindow = new ErrorWindow(e.Exception) { Owner = Current.MainWindow };
            errorWindow.ShowDialog();

            // Marking the exception handled stops WPF from rethrowing it; Shutdown runs once the
            // dialog has been closed.
            e.Handled = true;
            Current.Shutdown();
        }

        private void HandleAppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                var exception = e.ExceptionObject as Exception;

                // Exception objects that do not derive from Exception get no dialog and cause no
                // shutdown.
                if (exception != null)
                {
                    var errorWindow = new ErrorWindow(exception) { Owner = Current.MainWindow };
                    errorWindow.ShowDialog();

                    Current.Shutdown();
                }
            }
            else
            {
                Action<object, UnhandledExceptionEventArgs> d = HandleAppDomainException;
                // Queues the same handler asynchronously on the UI thread, where CheckAccess then
                // succeeds.
                Dispatcher.BeginInvoke(d, new object[] {sender, e});
            }
        }
        #endregion
    }
}
