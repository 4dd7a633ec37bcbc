/*
 * Splash window whose fade-in storyboard, on completion, calls Set on FadingInCompleted of its
 * DisplayManagerSplashVM view model, so code waiting on that signal learns the animation has
 * finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Diagnostics;

namespace DispManager.SplashScreen
{
    /// <summary>
    /// Interaction logic for DisplayManagerSplash.xaml
    /// </summary>
    public partial class DisplayManagerSplash : Window
    {
        public DisplayManagerSplash()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        #region difficult animation trigger
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            #region verbose
            Debug.Assert(sender != null);
            Debug.Assert(this.DataContext != null);
            #endregion
            // The DataContext must be a DisplayManagerSplashVM; any other type gives null from the
            // cast and the next line throws.
            DisplayManagerSplashVM viewModel = this.DataContext as DisplayManagerSplashVM;
            viewModel.FadingInCompleted.Set();
        }
        #endregion
    }
}
