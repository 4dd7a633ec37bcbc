// Stand-in of the docking library AvalonDock (skeleton; the shell issue completes it).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    [ContentProperty("RootPanel")]
    public class LayoutRoot : INotifyPropertyChanged
    {
        public LayoutPanel RootPanel { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    [ContentProperty("Children")]
    public class LayoutPanel
    {
        public ObservableCollection<object> Children { get; } = new ObservableCollection<object>();
    }

    [ContentProperty("Children")]
    public class LayoutDocumentPane
    {
        public ObservableCollection<object> Children { get; } = new ObservableCollection<object>();
    }
}

namespace AvalonDock
{
    public class DockingManager : Control
    {
        public AvalonDock.Layout.LayoutRoot Layout { get; set; }
        public event System.EventHandler DocumentClosed;
        public event System.EventHandler DocumentClosing;
    }
}
