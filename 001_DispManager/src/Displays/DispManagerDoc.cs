/*
 * Serves as the base control for a document view hosted in an AvalonDock LayoutDocument.
 * Subclasses give it a DocumentVM, which becomes the DataContext and drives the view's zoom
 * scaling, and a DocName, from which the element's Name is derived. Assigning LayoutDoc subscribes
 * the control to that layout document's Closing and Closed events, and a Closed event calls the
 * virtual Close, which drops the reference. Activate raises the bubbling Activated routed event so
 * that ancestor elements can react.
 */
#region

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using AvalonDock.Layout;
using DispManager.Components.Helper;
using DispManager.ViewModel;

#endregion

namespace DispManager.Displays
{
    /// <summary>
    /// </summary>
    public class DispManagerDoc : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// </summary>
        public static readonly RoutedEvent ActivatedEvent;

        /// <summary>
        /// </summary>
        private readonly DocMainWndVM _docMainWindowVM = new DocMainWndVM();

        /// <summary>
        /// This stays null until a subclass assigns DocumentVM through its protected setter.
        /// </summary>
        private DocumentVM _docVM;

        /// <summary>
        /// </summary>
        private string _docName;

        /// <summary>
        /// </summary>
        private LayoutDocument _layoutDoc;

        /// <summary>
        /// </summary>
        public DispManagerDoc()
        {
        }

        /// <summary>
        /// </summary>
        static DispManagerDoc()
        {
            // Register the routed event
            ActivatedEvent = EventManager.RegisterRoutedEvent("Activated", RoutingStrategy.Bubble,
                                                              typeof (RoutedEventHandler), typeof (DispManagerDoc));
        }

        /// <summary>
        /// </summary>
        public DocMainWndVM DocMainWindowVM
        {
            get { return _docMainWindowVM; }
        }

        /// <summary>
        /// </summary>
        public DocumentVM DocumentVM
        {
            get { return _docVM; }
            protected set
            {
                // Rejecting null ensures the DataContext and both zoom bindings below always have
                // a view model as their source.
                if (value == null)
                {
                    throw new ArgumentNullException("DocumentVM");
                }

                _docVM = value;
                DataContext = _docVM;
                // The document's view scales with the zoom of its view model.
                LayoutTransform = new ScaleTransform();
                // Both axes bind to the same Zoom property, so scaling is uniform. For example, a
                // Zoom of 1.5 draws the view at 150% in width and height.
                BindingOperations.SetBinding(LayoutTransform, ScaleTransform.ScaleXProperty, new Binding("Zoom") { Source = _docVM });
                BindingOperations.SetBinding(LayoutTransform, ScaleTransform.ScaleYProperty, new Binding("Zoom") { Source = _docVM });
            }
        }

        /// <summary>
        /// </summary>
        public string DocName
        {
            get { return _docName; }
            protected set
            {
                _docName = value;
                // Equal document names yield equal element names, because the name is built from a
                // hash of the document name.
                Name = "DispManDoc_" + Tools.GetMd5Hash(_docName);
            }
        }

        /// <summary>
        /// </summary>
        public LayoutDocument LayoutDoc
        {
            get { return _layoutDoc; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LayoutDoc");
                }

                // Unsubscribing from the previous layout document stops its events from reaching
                // this control. Reassigning the same object removes the handlers and then adds
                // them back, so they stay attached only once.
                if (_layoutDoc != null)
                {
                    _layoutDoc.Closed -= HandleLayoutDocumentClosed;
                    _layoutDoc.Closing -= HandleLayoutDocumentClosing;
                }

                _layoutDoc = value;
                _layoutDoc.Closed += HandleLayoutDocumentClosed;
                _layoutDoc.Closing += HandleLayoutDocumentClosing;
            }
        }

        /// <summary>
        /// </summary>
        public event RoutedEventHandler Activated
        {
            add { AddHandler(ActivatedEvent, value); }
            remove { RemoveHandler(ActivatedEvent, value); }
        }

        /// <summary>
        /// </summary>
        protected virtual void OnActivated()
        {
            // The event bubbles from this control up through its ancestors in the element tree.
            RaiseEvent(new RoutedEventArgs(ActivatedEvent));
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void HandleLayoutDocumentClosed(object sender, EventArgs e)
        {
            // Subclasses can override Close to add their own cleanup when the hosting layout
            // document closes.
            Close();
        }

        /// <summary>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void HandleLayoutDocumentClosing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// </summary>
        public virtual void Activate()
        {
            OnActivated();
        }

        /// <summary>
        /// </summary>
        protected virtual void Close()
        {
            // After this, LayoutDoc returns null.
            _layoutDoc = null;
        }
    }
}
