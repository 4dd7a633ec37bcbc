/*
 * Base class for wizard pages, which are linked into a doubly linked chain through PrevPage and
 * NextPage. SetPageChain walks an array of page types. For each next type it raises
 * RequestNextPage, expects a listener to assign NextPage, and recurses into that page; after the
 * last type it raises PageChainChanged. The raise methods throw when no handler is attached, so
 * the host must subscribe before the chain is built. Subclasses override the virtual hooks to
 * validate on Next and Prev, to prepare before showing, and to copy their data into shared wizard
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DispManager.WizardBase
{
    public class WizPageBase : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing delegates for the three events; each is null while no handler is attached, and
        /// add and remove update them without locks.
        /// </summary>
        private EventHandler<NextPageEventArgs> _requestNextPage;

        private EventHandler _pageChainChanged;

        private EventHandler<RequestWizContextEventArgs> _requestWizContext;

        #region Constructors
        public WizPageBase()
        {

        }
        #endregion

        #region public properties
        public string StepName { get; set; }

        public string Title { get; set; }

        public WizPageBase PrevPage { get; set; }

        public WizPageBase NextPage { get; set; }

        public bool NextEnabled { get; protected set; }

        private bool _prevEnabled;
        public bool PrevEnabled
        {
            // Prev counts as enabled only when a previous page exists, so the first page stays
            // disabled even if a subclass sets the flag to true.
            get { return (PrevPage != null) && _prevEnabled; }
            protected set { _prevEnabled = value; }
        }

        /// <summary>
        /// Only SetPageChain sets this, computing it from indexLast.
        /// </summary>
        public bool LastPage { get; private set; }

        #endregion
        public event EventHandler<NextPageEventArgs> RequestNextPage
        {
            add
            {
                // Lock-free add: take a snapshot of the delegate, build the combined one, and
                // install it with CompareExchange only if the field still holds the snapshot.
                // Otherwise the loop retries from the value it found, so concurrent subscribers
                // are not lost.
                EventHandler<NextPageEventArgs> handler = _requestNextPage;
                EventHandler<NextPageEventArgs> orgHandler;
                do
                {
                    orgHandler = handler;
                    EventHandler<NextPageEventArgs> newHandler = (EventHandler<NextPageEventArgs>)Delegate.Combine(orgHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<NextPageEventArgs>>(ref _requestNextPage, newHandler, orgHandler);
                }
                while ((object)handler != (object)orgHandler);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not
                // attached leaves the list unchanged.
                EventHandler<NextPageEventArgs> handler = _requestNextPage;
                EventHandler<NextPageEventArgs> orgHandler;
                do
                {
                    orgHandler = handler;
                    EventHandler<NextPageEventArgs> newHandler = (EventHandler<NextPageEventArgs>)Delegate.Remove(orgHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<NextPageEventArgs>>(ref _requestNextPage, newHandler, orgHandler);
                }
                while ((object)handler != (object)orgHandler);
            }
        }
        public event EventHandler PageChainChanged
        {
            add
            {
                EventHandler handler = _pageChainChanged;
                EventHandler orgHandler;
                do
                {
                    orgHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(orgHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _pageChainChanged, newHandler, orgHandler);
                }
                while ((object)handler != (object)orgHandler);
            }
            remove
            {
                EventHandler handler = _pageChainChanged;
                EventHandler orgHandler;
                do
                {
                    orgHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(orgHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _pageChainChanged, newHandler, orgHandler);
                }
                while ((object)handler != (object)orgHandler);
            }
        }
        public event EventHandler<RequestWizContextEventArgs> RequestWizContext
        {
            add
            {
                EventHandler<RequestWizContextEventArgs> handler = _requestWizContext;
                EventHandler<RequestWizContextEventArgs> orgHandler;
                do
                {
                    orgHandler = handler;
                    EventHandler<RequestWizContextEventArgs> newHandler = (EventHandler<RequestWizContextEventArgs>)Delegate.Combine(orgHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<RequestWizContextEventArgs>>(ref _requestWizContext, newHandler, orgHandler);
                }
                while ((object)handler != (object)orgHandler);
            }
            remove
            {
                EventHandler<RequestWizContextEventArgs> handler = _requestWizContext;
                EventHandler<RequestWizContextEventArgs> orgHandler;
                do
                {
                    orgHandler = handler;
                    EventHandler<RequestWizContextEventArgs> newHandler = (EventHandler<RequestWizContextEventArgs>)Delegate.Remove(orgHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<RequestWizContextEventArgs>>(ref _requestWizContext, newHandler, orgHandler);
                }
                while ((object)handler != (object)orgHandler);
            }
        }
        #region public methods
        /// <summary>
        /// Hook for copying page input into the shared wizard data; it does nothing here.
        /// </summary>
        public virtual void UpdateWizardData()
        {
        }

        public virtual void DoBeforeShow()
        {
        }

        /// <summary>
        /// Should be called if user clicks on Next Button.
        /// </summary>
        /// <returns>true if it is valid to change to next page, false if user should remain on current page</returns>
        public virtual bool DoNext()
        {
            return true;
        }

        public virtual bool DoPrev()
        {
            // By default, going back is allowed without any check.
            return true;
        }

        /// <summary>
        /// Sets the chain of page-objects starting from this page.
        /// The NextPage property becomes the next page until there are no pages left in the specified Array.
        /// The last NextPage property of a page-object is set to null.
        /// </summary>
        /// <param name="pageChain">The type of the page objects</param>
        /// <param name="indexNext">The index of the next page in the pageChain, the length of the pageChain if there are no more pages</param>
        /// <param name="prevPage">The prev page</param>
        /// <param name="indexLast">The last index</param>
        public virtual void SetPageChain(Type[] pageChain, int indexNext, WizPageBase prevPage, int indexLast)
        {
            // indexNext may equal the array length, which means no more pages; a negative
            // indexLast is allowed and means no page is marked last.
            if (indexNext < 0 || indexNext > pageChain.Length)
            {
                throw new ArgumentOutOfRangeException("indexNext");
            }
            if (indexLast >= pageChain.Length)
            {
                throw new ArgumentOutOfRangeException("indexLast");
            }
            PrevPage = prevPage;
            // NextPage is cleared before the event, so afterwards it is non-null only if a handler
            // assigned it during this call.
            NextPage = null;
            // LastPage compares this page's exact runtime type with the type at indexLast; a
            // negative indexLast gives false.
            LastPage = (indexLast >= 0) ? this.GetType() == pageChain[indexLast] : false;
            if (pageChain == null)
            {
                return;
            }

            if (indexNext < pageChain.Length)
            {
                // Trace for types [A, B, C] with indexLast 2, starting at A with indexNext 1. A
                // requests B, and B is chained with indexNext 2 and requests C. C is chained with
                // indexNext 3, finds itself last, and raises PageChainChanged because 3 equals the
                // length.
                OnRequestNextPage(new NextPageEventArgs(pageChain[indexNext], false));
                // If no handler supplied a page, the walk stops here and PageChainChanged is not
                // raised.
                if (NextPage != null)
                {
                    // The pre-increment passes the following index to the next page, which
                    // receives this page as its PrevPage.
                    NextPage.SetPageChain(pageChain, ++indexNext, this, indexLast);
                }
            }
            else
            {
                // raise the PageChainChanged event
                OnPageChainChanged();
            }
        }
        protected virtual void OnRequestNextPage(NextPageEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Copy to a temporary variable to be thread-safe.
            EventHandler<NextPageEventArgs> handler = _requestNextPage;
            if (handler == null)
            {
                // A missing listener is an error, because SetPageChain cannot obtain the next page
                // without one.
                throw new InvalidOperationException("RequestNextPage Event must have a listener");
            }
            handler(this, e);
        }

        protected virtual void OnPageChainChanged()
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler handler = _pageChainChanged;
            if (handler == null)
            {
                // This event also requires a listener; it signals that the chain was built to its
                // end.
                throw new InvalidOperationException("PageChainChanged Event must have a listener");
            }
            handler(this, EventArgs.Empty);
        }

        protected virtual void OnRequestWizContext(RequestWizContextEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Copy to a temporary variable to be thread-safe.
            EventHandler<RequestWizContextEventArgs> handler = _requestWizContext;
            if (handler == null)
            {
                // Raising this event without a listener throws in the same way.
                throw new InvalidOperationException("RequestWizContext Event must have a listener");
            }
            handler(this, e);
        }
        #endregion
    }
}
