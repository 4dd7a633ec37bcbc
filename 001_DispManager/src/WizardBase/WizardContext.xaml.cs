/*
 * Drives a page-based wizard. Pages are registered by their runtime type and linked into a chain
 * through NextPage and PrevPage; a page asks for its successor by raising RequestNextPage, and the
 * context resolves that type to the registered instance. Navigation commands save page data, let
 * the page veto, then move CurrentPage or raise RequestClose. Steps is rebuilt on each read into a
 * window of at most StepLabelCount labels around the current page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DispManager.WizardBase.Command;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace DispManager.WizardBase
{
    public class WizardContext : INotifyPropertyChanged
    {
        #region ctor
        public WizardContext(object wizardData)
        {
            if (wizardData == null)
            {
                throw new ArgumentNullException("wizardData");
            }

            this.WizardData = wizardData;

            // Default width of the step-label window used by UpdateSteps.
            this.StepLabelCount = 3;
        }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public WizPageBase CurrentPage
        {
            get
            {
                return _currentPage;
            }
            // IsOnLastPage and Steps are derived from the current page, so their change is
            // announced together with CurrentPage.
            private set
            {
                if (value == _currentPage)
                {
                    return;
                }

                _currentPage = value;
                this.OnPropertyChanged("CurrentPage");
                this.OnPropertyChanged("IsOnLastPage");
                this.OnPropertyChanged("Steps");
            }
        }

        /// <summary>
        /// Recomputed on every read; _steps only keeps the latest result.
        /// </summary>
        public ReadOnlyCollection<StepInfo> Steps
        {
            get
            {
                UpdateSteps();
                return _steps;
            }
        }

        /// <summary>
        /// Needs the LastPage flag and a missing successor both; CurrentPage must be set through
        /// InitPageChain before this is read.
        /// </summary>
        public bool IsOnLastPage
        {
            get
            {
                return CurrentPage.LastPage && CurrentPage.NextPage == null;
            }
        }

        public object WizardData
        { get; private set; }

        public int StepLabelCount
        {set; get;}

        public bool RenameLastNext { set; get; }

        #region public methods

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a second page of the same type, so each page
        /// type can be registered once.
        /// </summary>
        public void AddPage(WizPageBase page)
        {
            if (page == null)
            {
                throw new ArgumentNullException();
            }

            page.RequestNextPage += HandleRequestNextPage;
            page.PageChainChanged += HandlePageChainChanged;
            page.RequestWizContext += HandleRequestWizContext;
            _pages.Add(page.GetType(), page);
        }

        /// <summary>
        /// Only the page for pageChain[0] receives the chain, with start index 1 and a null
        /// predecessor; building the rest of the links is left to that page. The page at
        /// currentPageIndex is then shown without DoBeforeShow.
        /// </summary>
        public void InitPageChain(Type[] pageChain, int currentPageIndex, int lastPageIndex)
        {
            if (pageChain == null)
            {
                throw new ArgumentNullException("pageChain");
            }

            if (pageChain.Length == 0)
            {
                throw new ArgumentException("empty pageChain");
            }

            if ( currentPageIndex < 0 || (currentPageIndex >= pageChain.Length))
            {
                throw new ArgumentOutOfRangeException("currentPageIndex");
            }

            if (lastPageIndex >= pageChain.Length)
            {
                throw new ArgumentOutOfRangeException("lastPageIndex");
            }

            // Checked before lookups so an empty registry reports itself instead of a missing
            // first page.
            if (_pages.Count == 0)
            {
                throw new IndexOutOfRangeException("No Pages");
            }

            // set pagechain to first page
            WizPageBase firstPage = FindPage(pageChain[0]);
            if (firstPage == null)
            {
                throw new NullReferenceException("firstPage, real first page");
            }
            firstPage.SetPageChain(pageChain, 1, null, lastPageIndex);

            // show first page
            firstPage = FindPage(pageChain[currentPageIndex]);
            if (firstPage == null)
            {
                throw new InvalidOperationException("first page to show doesn´t exists");
            }
            ShowPage(firstPage, false);
        }

        /// <summary>
        /// Raises Steps so bound step labels pick up the new name.
        /// </summary>
        public void SetStepName(Type pageType, string name)
        {
            if (pageType == null)
            {
                throw new ArgumentNullException("pageType");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            WizPageBase page = FindPage(pageType);
            if (page != null)
            {
                page.StepName = name;
                OnPropertyChanged("Steps");
            }
            else
            {
                throw new InvalidOperationException("pageType not registered");
            }
        }
        #endregion

        #region step handling
        /// <summary>
        /// Walks from the head of the chain, skips pages before StartStep and collects labels until
        /// StepLabelCount are taken; the current page's label is marked.
        /// </summary>
        private void UpdateSteps()
        {
            List<StepInfo> steps = new List<StepInfo>();

            int startStep = StartStep();

            // hide the first steps if there are more steps
            // then this.StepCount
            int stepNr = -1;
            int numSteps = 0;
            for (WizPageBase page = FirstPage();
                 page != null;
                 page = page.NextPage)
            {
                stepNr++;

                // is current step a start step?
                if (stepNr >= startStep)
                {
                    StepInfo step = new StepInfo(page.StepName,
                        (page == this.CurrentPage));

                    steps.Add(step);
                    if (++numSteps >= this.StepLabelCount)
                    {
                        break;
                    }
                }
            }

            _steps = new ReadOnlyCollection<StepInfo>(steps);
        }

        /// <summary>
        /// Follows PrevPage back to the head; null when no page is shown yet.
        /// </summary>
        private DispManager.WizardBase.WizPageBase FirstPage()
        {
            if (this.CurrentPage != null)
            {
                WizPageBase page = _currentPage;
                while (page.PrevPage != null)
                {
                    page = page.PrevPage;
                }

                return page;
            }

            return null;
        }

        private int StepCount()
        {
            int stepCount = 0;
            for (WizPageBase page = FirstPage();
                 page != null;
                 page = page.NextPage)
            {
                stepCount++;
            }

            return stepCount;
        }

        /// <summary>
        /// Example with 5 pages and 3 labels: current index 2 gives 5-3=2 &gt;= 2, so start 2, then
        /// stepped back to 1, showing steps 1 to 3. Current 4 gives start 2 (steps 2 to 4), and
        /// current 0 gives start 0.
        /// </summary>
        private int StartStep()
        {
            int stepCount = StepCount();
            int startStep = 0;
            int currentStepIndex = CurrentStepIndex();

            if (stepCount > this.StepLabelCount)
            {
                // While enough pages follow, the window starts at the current step; otherwise it
                // is pinned to the last StepLabelCount steps.
                if ((stepCount - this.StepLabelCount) >= currentStepIndex)
                {
                    startStep = currentStepIndex;
                }
                else
                {
                    startStep = stepCount - this.StepLabelCount;
                }
            }
            // auf jedenfall die letzten Steps zeigen
            // sonst könnte beim weglassen der vorherigen 
            // steps noch immer das erste schwarz sein
            if (startStep == currentStepIndex &&
                currentStepIndex > 0)
            {
                startStep--;
            }

            return startStep;
        }

        /// <summary>
        /// Zero-based index of the current page in the chain; -1 when there is no page.
        /// </summary>
        private int CurrentStepIndex()
        {
            int stepNr = -1;
            for (WizPageBase page = FirstPage();
                 page != null;
                 page = page.NextPage)
            {
                stepNr++;

                if (page == this.CurrentPage)
                {
                    break;
                }
            }

            return stepNr;
        }
        #endregion

        #region page handling
        /// <summary>
        /// Returns null for an unregistered type instead of throwing, so callers decide how to
        /// treat it.
        /// </summary>
        WizPageBase FindPage(Type pageType)
        {
            if (pageType == null)
            {
                throw new ArgumentNullException("pageType");
            }

            try 
            {
                return _pages[pageType];
            }
            catch(KeyNotFoundException)
            {}
            
            return null;
        }

        /// <summary>
        /// Only forward moves from NextPageExecute pass true; initial display and backward moves
        /// skip DoBeforeShow.
        /// </summary>
        void ShowPage(WizPageBase page, bool doBeforeShow)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (doBeforeShow)
            {
                page.DoBeforeShow();
            }

            this.CurrentPage = page;
        }
        #endregion

        #region eventhandling
        /// <summary>
        /// The sender is the requesting page. A null type ends the chain there, and an unregistered
        /// type also leaves NextPage null through FindPage.
        /// </summary>
        private void HandleRequestNextPage(object sender,
                                           NextPageEventArgs e)
        {
            WizPageBase page = (WizPageBase)sender;

            if (e == null)
            {
                return;
            }

            // no next page requested
            if (e.PageType == null)
            {
                page.NextPage = null;
                return;
            }

            // find next page
            WizPageBase nextPage = FindPage(e.PageType);
            page.NextPage = nextPage;
        }

        void HandlePageChainChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Steps");
        }

        /// <summary>
        /// Pages obtain this context by having it written into the event arguments.
        /// </summary>
        void HandleRequestWizContext(object sender, RequestWizContextEventArgs e)
        {
            e.Context = this;
        }

        #endregion

        #region next command
        /// <summary>
        /// Created on first read so bindings always get the same command instance.
        /// </summary>
        public ICommand NextPageCommand
        {
            get 
            {
                if (_nextPageCommand == null)
                {
                  _nextPageCommand =
                      new RelayCommand(NextPageExecute, NextPageCanExecute);
                }

                return _nextPageCommand;
            }
        }

        /// <summary>
        /// Re-checks the guard because Execute can be called directly. Page data is saved first and
        /// DoNext can veto; on the last page the wizard closes with WizardData kept.
        /// </summary>
        void NextPageExecute()
        {
            if (NextPageCanExecute())
            {
                this.CurrentPage.UpdateWizardData();
                if (!this.CurrentPage.DoNext())
                {
                    return;
                }

                if (!this.IsOnLastPage)
                {
                    if (this.CurrentPage.NextPage == null)
                    {
                        throw new InvalidOperationException("LastPage not defined");
                    }
                    ShowPage(this.CurrentPage.NextPage, true);
                }
                else
                {
                    // close wizard
                    this.OnRequestClose();
                }
            }
        }

        private bool NextPageCanExecute()
        {
            if (this.CurrentPage == null)
            {
                return false;
            }

            return this.CurrentPage.NextEnabled;
        }
        #endregion

        #region prev command
        public ICommand PrevPageCommand
        {
            get 
            {
                if (_prevPageCommand == null)
                {
                    _prevPageCommand =
                        new RelayCommand(PrevPageExecute, PrevPageCanExecute);
                }
                
                return _prevPageCommand;
            }
        }

        /// <summary>
        /// Same order as NextPageExecute; on the first page nothing moves and no close is
        /// requested.
        /// </summary>
        void PrevPageExecute()
        {
            if (PrevPageCanExecute())
            {
                this.CurrentPage.UpdateWizardData();
                if (!this.CurrentPage.DoPrev())
                {
                    return;
                }

                if (this.CurrentPage.PrevPage != null)
                {
                    ShowPage(this.CurrentPage.PrevPage, false);
                }
            }
        }

        private bool PrevPageCanExecute()
        {
            if (this.CurrentPage == null)
            {
                return false;
            }

            return this.CurrentPage.PrevEnabled;
        }
        #endregion

        #region cancel command
        public ICommand CancelCommand
        {
            get 
            { 
                if (_cancelCommand == null)
                {
                    _cancelCommand =
                        new RelayCommand(CancelExecute);
                }
                
                return _cancelCommand;
            }
        }

        /// <summary>
        /// WizardData is cleared before closing, so a RequestClose listener finds it null after
        /// cancel and set after finishing through Next.
        /// </summary>
        void CancelExecute()
        {
            this.WizardData = null;
            this.OnRequestClose();
        }

        #endregion

        #region request close event

        public event EventHandler RequestClose;
        /// <summary>
        /// The owner has to subscribe before any command runs, because a close with no listener
        /// throws.
        /// </summary>
        private void OnRequestClose()
        {
            EventHandler handler = this.RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            else
            {
                throw new InvalidOperationException("RequestClose must have a listener");
            }
        }
        #endregion

        #region helper methoden
        /// <summary>
        /// Concatenates in order; [A, B] and [C] give [A, B, C]; either input may be empty but not
        /// null.
        /// </summary>
        public static Type[] AppendPageChain(Type[] chainPart1, Type[] chainPart2)
        {
            if (chainPart1 == null || chainPart2 == null)
            {
                throw new ArgumentNullException();
            }

            Type[] appendedChain = new Type[chainPart1.Length + chainPart2.Length];
            int copyDestIndex = 0;

            // copy chain 1
            Array.Copy(chainPart1, 0, appendedChain, copyDestIndex, chainPart1.Length);
            copyDestIndex += chainPart1.Length;

            //copy chain2
            Array.Copy(chainPart2, 0, appendedChain, copyDestIndex, chainPart2.Length);

            return appendedChain;
        }

        #endregion
        #region members
        WizPageBase _currentPage;
        /// <summary>
        /// Keyed by the page's runtime type, which is also what page chains and RequestNextPage use
        /// to name pages.
        /// </summary>
        Dictionary<Type, WizPageBase> _pages
            = new Dictionary<Type, WizPageBase>();
        ReadOnlyCollection<StepInfo> _steps;
        RelayCommand _nextPageCommand;
        RelayCommand _prevPageCommand;
        RelayCommand _cancelCommand;
        #endregion
    }
}
