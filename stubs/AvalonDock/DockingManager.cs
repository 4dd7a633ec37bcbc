// Stand-in for the docking library AvalonDock (not the real library): the DockingManager shows the
// documents of each LayoutDocumentPane as the tabs of a TabControl, the panes side by side or one
// above the other; the selected tab is the layout's ActiveContent. No floating windows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock.Controls;
using AvalonDock.Layout;

namespace AvalonDock
{
    public class DockingManager : ContentControl
    {
        private readonly Grid _host = new Grid();
        private readonly Dictionary<LayoutContent, TabItem> _tabs = new Dictionary<LayoutContent, TabItem>();
        private readonly Dictionary<LayoutDocumentPane, TabControl> _paneControls = new Dictionary<LayoutDocumentPane, TabControl>();
        private List<LayoutDocumentPane> _shownPanes = new List<LayoutDocumentPane>();
        private Orientation _shownOrientation;
        private LayoutRoot _layout;
        private bool _refreshing;

        /// <summary>
        /// Layout starts null in this stub, unlike in AvalonDock, whose constructor sets a default
        /// layout root with one document pane.
        /// </summary>
        public DockingManager()
        {
            Content = _host;
        }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        public LayoutRoot Layout
        {
            get { return _layout; }
            set
            {
                if (_layout != null)
                {
                    _layout.LayoutChanged -= HandleLayoutChanged;
                    _layout.PropertyChanged -= HandleLayoutPropertyChanged;
                }
                _layout = value;
                if (_layout != null)
                {
                    _layout.LayoutChanged += HandleLayoutChanged;
                    _layout.PropertyChanged += HandleLayoutPropertyChanged;
                }
                Refresh();
            }
        }

        public IEnumerable<LayoutFloatingWindowControl> FloatingWindows
        {
            // This is always empty in this stub, unlike in AvalonDock, which lists the floating
            // windows it has open.
            get { return Enumerable.Empty<LayoutFloatingWindowControl>(); }
        }

        public LayoutItem GetLayoutItemFromModel(LayoutContent content)
        {
            // This gives a new LayoutItem on each call for any non-null content, even content
            // outside the layout; AvalonDock instead returns the item it keeps for content in its
            // layout, and null otherwise.
            return (content == null) ? null : new LayoutItem(this, content);
        }

        /// <summary>Closes a document as the tab commands do: DocumentClosing, Close, DocumentClosed.</summary>
        internal void CloseContent(LayoutContent content)
        {
            LayoutDocument document = content as LayoutDocument;
            if (document != null && DocumentClosing != null)
            {
                DocumentClosingEventArgs args = new DocumentClosingEventArgs(document);
                DocumentClosing(this, args);
                if (args.Cancel)
                    return;
            }
            content.Close();
            if (document != null && document.Parent == null && DocumentClosed != null)
                DocumentClosed(this, new DocumentClosedEventArgs(document));
        }

        private void HandleLayoutChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void HandleLayoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveContent")
                SelectActiveContent();
        }

        /// <summary>Brings the tab controls in line with the layout model.</summary>
        private void Refresh()
        {
            _refreshing = true;
            try
            {
                List<LayoutDocumentPane> panes = (_layout == null) ? new List<LayoutDocumentPane>()
                    : _layout.Descendents().OfType<LayoutDocumentPane>().ToList();
                HashSet<LayoutContent> contents = new HashSet<LayoutContent>(panes.SelectMany(p => p.Children));

                // Tabs of documents that left the layout release their content first, so a new
                // document may show the same content.
                foreach (LayoutContent gone in _tabs.Keys.Where(c => !contents.Contains(c)).ToList())
                {
                    TabItem tab = _tabs[gone];
                    TabControl owner = tab.Parent as TabControl;
                    if (owner != null)
                        owner.Items.Remove(tab);
                    tab.Content = null;
                    _tabs.Remove(gone);
                }
                foreach (LayoutDocumentPane gone in _paneControls.Keys.Where(p => !panes.Contains(p)).ToList())
                    _paneControls.Remove(gone);

                foreach (LayoutDocumentPane pane in panes)
                    SyncPane(pane);

                Orientation orientation = (_layout != null && _layout.RootPanel != null) ? _layout.RootPanel.Orientation : Orientation.Horizontal;
                if (!panes.SequenceEqual(_shownPanes) || orientation != _shownOrientation)
                    ArrangePanes(panes, orientation);
            }
            finally
            {
                _refreshing = false;
            }
            SelectActiveContent();
        }

        private void SyncPane(LayoutDocumentPane pane)
        {
            TabControl tabControl;
            if (!_paneControls.TryGetValue(pane, out tabControl))
            {
                tabControl = new TabControl();
                tabControl.SelectionChanged += HandleTabSelectionChanged;
                tabControl.PreviewMouseDown += HandleTabControlMouseDown;
                _paneControls[pane] = tabControl;
            }
            for (int i = 0; i < pane.Children.Count; i++)
            {
                LayoutContent content = pane.Children[i];
                TabItem tab;
                if (!_tabs.TryGetValue(content, out tab))
                {
                    tab = new TabItem { Tag = content };
                    _tabs[content] = tab;
                }
                tab.Header = content.Title;
                if (tab.Content != content.Content)
                    tab.Content = content.Content;
                if (tab.Parent != tabControl || tabControl.Items.IndexOf(tab) != i)
                {
                    TabControl owner = tab.Parent as TabControl;
                    if (owner != null)
                        owner.Items.Remove(tab);
                    tabControl.Items.Insert(Math.Min(i, tabControl.Items.Count), tab);
                }
            }
        }

        /// <summary>
        /// Panes get equal star-sized rows or columns with no splitter between them, so they cannot
        /// be resized; AvalonDock places resizer controls between panes.
        /// </summary>
        private void ArrangePanes(List<LayoutDocumentPane> panes, Orientation orientation)
        {
            _host.Children.Clear();
            _host.RowDefinitions.Clear();
            _host.ColumnDefinitions.Clear();
            for (int i = 0; i < panes.Count; i++)
            {
                TabControl tabControl = _paneControls[panes[i]];
                if (orientation == Orientation.Horizontal)
                {
                    _host.ColumnDefinitions.Add(new ColumnDefinition());
                    Grid.SetColumn(tabControl, i);
                    Grid.SetRow(tabControl, 0);
                }
                else
                {
                    _host.RowDefinitions.Add(new RowDefinition());
                    Grid.SetRow(tabControl, i);
                    Grid.SetColumn(tabControl, 0);
                }
                _host.Children.Add(tabControl);
            }
            _shownPanes = panes;
            _shownOrientation = orientation;
        }

        private void SelectActiveContent()
        {
            TabItem tab;
            if (_layout != null && _layout.ActiveContent != null && _tabs.TryGetValue(_layout.ActiveContent, out tab))
                tab.IsSelected = true;
        }

        private void HandleTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selectors inside a document raise SelectionChanged too; only the tab control's own count.
            if (e.OriginalSource == sender)
                ActivateSelectedTab((TabControl)sender);
        }

        private void HandleTabControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click into another pane activates the document selected there.
            ActivateSelectedTab((TabControl)sender);
        }

        private void ActivateSelectedTab(TabControl tabControl)
        {
            TabItem tab = tabControl.SelectedItem as TabItem;
            if (!_refreshing && _layout != null && tab != null)
                _layout.ActiveContent = (LayoutContent)tab.Tag;
        }
    }

    public class DocumentClosingEventArgs : CancelEventArgs
    {
        public DocumentClosingEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; private set; }
    }

    public class DocumentClosedEventArgs : EventArgs
    {
        public DocumentClosedEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; private set; }
    }
}
