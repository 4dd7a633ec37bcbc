// Stand-in for the docking library AvalonDock (not the real library): the commands of a document
// (close, close all others, move to a new vertical or horizontal tab group) and the floating
// window type, which this stand-in never creates.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock.Layout;

namespace AvalonDock.Controls
{
    public class LayoutItem
    {
        private readonly DockingManager _manager;
        private readonly LayoutContent _content;

        internal LayoutItem(DockingManager manager, LayoutContent content)
        {
            _manager = manager;
            _content = content;
            CloseCommand = new ItemCommand(() => _manager.CloseContent(_content), () => _content.Parent != null);
            CloseAllButThisCommand = new ItemCommand(CloseAllButThis, () => Others().Any());
            NewVerticalTabGroupCommand = new ItemCommand(() => NewTabGroup(Orientation.Horizontal), CanCreateTabGroup);
            NewHorizontalTabGroupCommand = new ItemCommand(() => NewTabGroup(Orientation.Vertical), CanCreateTabGroup);
        }

        /// <summary>
        /// These commands are fixed here and cannot be replaced, unlike in AvalonDock, whose
        /// LayoutItem exposes them as settable dependency properties that a style can swap.
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        public ICommand CloseAllButThisCommand { get; private set; }

        public ICommand NewVerticalTabGroupCommand { get; private set; }

        public ICommand NewHorizontalTabGroupCommand { get; private set; }

        private LayoutContent[] Others()
        {
            LayoutRoot root = _manager.Layout;
            return (root == null) ? new LayoutContent[0]
                : root.Descendents().OfType<LayoutContent>().Where(c => c != _content).ToArray();
        }

        private void CloseAllButThis()
        {
            foreach (LayoutContent other in Others())
                _manager.CloseContent(other);
        }

        private bool CanCreateTabGroup()
        {
            LayoutDocumentPane pane = _content.Parent as LayoutDocumentPane;
            return pane != null && pane.Parent is LayoutPanel && pane.Children.Count > 1;
        }

        /// <summary>Moves the document into a new pane beside (Horizontal) or below (Vertical) its own.</summary>
        private void NewTabGroup(Orientation orientation)
        {
            LayoutDocumentPane pane = (LayoutDocumentPane)_content.Parent;
            LayoutPanel panel = (LayoutPanel)pane.Parent;
            LayoutRoot root = _manager.Layout;
            panel.Orientation = orientation;
            LayoutDocumentPane newPane = new LayoutDocumentPane();
            panel.Children.Insert(panel.Children.IndexOf(pane) + 1, newPane);
            newPane.Children.Add(_content);
            root.ActiveContent = _content;
        }

        private class ItemCommand : ICommand
        {
            private readonly Action _execute;
            private readonly Func<bool> _canExecute;

            public ItemCommand(Action execute, Func<bool> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return _canExecute();
            }

            public void Execute(object parameter)
            {
                if (_canExecute())
                    _execute();
            }
        }
    }

    public class LayoutFloatingWindowControl : Window
    {
        public ILayoutElement Model { get; protected set; }
    }
}
