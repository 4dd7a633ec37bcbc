/*
 * User control whose code-behind only loads its XAML-defined content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DispManager.Commands;

namespace DispManager.TrayIcon
{
    /// <summary>
    /// Interaktionslogik für TrayToolTip.xaml
    /// </summary>
    public partial class TrayToolTip : UserControl
    {
        #region Ctor
        public TrayToolTip()
        {
            InitializeComponent();
        } 
        #endregion // Ctor
    }
}
