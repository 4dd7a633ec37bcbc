// Stand-in for the docking library AvalonDock (not the real library): the layout model with only
// the members DispManager calls. A root holds one panel of document panes; each pane holds the
// documents shown as tabs by the DockingManager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    /// <summary>
    /// Only Parent is declared here; AvalonDock's ILayoutElement also has Root and raises property
    /// change notifications.
    /// </summary>
    public interface ILayoutElement
    {
        ILayoutElement Parent { get; }
    }

    /// <summary>Base of the layout elements: parent link and change notification to the root.</summary>
    public abstract class LayoutElement : ILayoutElement
    {
        public ILayoutElement Parent { get; internal set; }

        internal virtual IEnumerable<ILayoutElement> Elements
        {
            get { yield break; }
        }

        internal LayoutRoot Root
        {
            get
            {
                ILayoutElement element = this;
                while (element.Parent != null)
                    element = element.Parent;
                return element as LayoutRoot;
            }
        }

        internal void NotifyLayoutChanged()
        {
            LayoutRoot root = Root;
            if (root != null)
                root.OnLayoutChanged();
        }

        /// <summary>Keeps the parent links of a child collection and reports its changes.</summary>
        internal void HandleChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Move && e.OldItems != null)
            {
                foreach (LayoutElement item in e.OldItems)
                {
                    if (item.Parent == this)
                        OnChildRemoved(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (LayoutElement item in e.NewItems)
                {
                    LayoutDocumentPane oldPane = item.Parent as LayoutDocumentPane;
                    if (oldPane != null && oldPane != this)
                        oldPane.Children.Remove((LayoutContent)item);
                    item.Parent = this;
                }
            }
            NotifyLayoutChanged();
        }

        internal virtual void OnChildRemoved(LayoutElement child)
        {
            child.Parent = null;
        }
    }

    public static class LayoutExtensions
    {
        /// <summary>All elements below the given one, depth first.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            LayoutElement layoutElement = element as LayoutElement;
            if (layoutElement == null)
                yield break;
            foreach (ILayoutElement child in layoutElement.Elements)
            {
                yield return child;
                foreach (ILayoutElement descendent in child.Descendents())
                    yield return descendent;
            }
        }
    }

    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement, INotifyPropertyChanged
    {
        private LayoutPanel _rootPanel;
        private LayoutContent _activeContent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised whenever panes or documents are added, removed or moved.</summary>
        internal event EventHandler LayoutChanged;

        public LayoutPanel RootPanel
        {
            get { return _rootPanel; }
            set
            {
                if (_rootPanel != null)
                    _rootPanel.Parent = null;
                _rootPanel = value;
                if (_rootPanel != null)
                    _rootPanel.Parent = this;
                OnLayoutChanged();
            }
        }

        /// <summary>
        /// The setter only stores and announces the value here; AvalonDock also moves IsActive from
        /// the old content to the new one.
        /// </summary>
        public LayoutContent ActiveContent
        {
            get { return _activeContent; }
            set
            {
                if (_activeContent == value)
                    return;
                _activeContent = value;
                RaisePropertyChanged("ActiveContent");
            }
        }

        internal override IEnumerable<ILayoutElement> Elements
        {
            get
            {
                if (_rootPanel != null)
                    yield return _rootPanel;
            }
        }

        internal void OnLayoutChanged()
        {
            if (LayoutChanged != null)
                LayoutChanged(this, EventArgs.Empty);
            // The whole layout may have changed (an empty name stands for every property).
            RaisePropertyChanged(string.Empty);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The document panes side by side (Horizontal) or one above the other (Vertical).</summary>
    [ContentProperty("Children")]
    public class LayoutPanel : LayoutElement
    {
        private Orientation _orientation = Orientation.Horizontal;

        public LayoutPanel()
        {
            Children = new ObservableCollection<LayoutDocumentPane>();
            Children.CollectionChanged += HandleChildrenChanged;
        }

        /// <summary>
        /// This stub holds only document panes; AvalonDock's LayoutPanel also takes anchorable
        /// panes, document pane groups and nested panels.
        /// </summary>
        public ObservableCollection<LayoutDocumentPane> Children { get; private set; }

        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                NotifyLayoutChanged();
            }
        }

        internal override IEnumerable<ILayoutElement> Elements
        {
            get { return Children; }
        }
    }

    [ContentProperty("Children")]
    public class LayoutDocumentPane : LayoutElement
    {
        public LayoutDocumentPane()
        {
            Children = new ObservableCollection<LayoutContent>();
            Children.CollectionChanged += HandleChildrenChanged;
        }

        public ObservableCollection<LayoutContent> Children { get; private set; }

        internal override IEnumerable<ILayoutElement> Elements
        {
            get { return Children; }
        }

        internal override void OnChildRemoved(LayoutElement child)
        {
            LayoutRoot root = Root;
            if (root != null && root.ActiveContent == child)
                root.ActiveContent = null;
            base.OnChildRemoved(child);
            // An emptied pane goes, unless it is the last one.
            LayoutPanel panel = Parent as LayoutPanel;
            if (Children.Count == 0 && panel != null && panel.Children.Count > 1)
                panel.Children.Remove(this);
        }
    }

    public abstract class LayoutContent : LayoutElement
    {
        private string _title;

        /// <summary>
        /// Setting Content raises no notification here, so a shown tab picks up a new value only at
        /// the next layout change; in AvalonDock, LayoutContent raises PropertyChanged for it.
        /// </summary>
        public object Content { get; set; }

        public string ContentId { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyLayoutChanged();
            }
        }

        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler Closed;

        /// <summary>Removes the content from its pane unless a Closing handler cancels.</summary>
        public void Close()
        {
            CancelEventArgs args = new CancelEventArgs();
            if (Closing != null)
                Closing(this, args);
            if (args.Cancel)
                return;
            LayoutDocumentPane pane = Parent as LayoutDocumentPane;
            if (pane != null)
                pane.Children.Remove(this);
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }
}
