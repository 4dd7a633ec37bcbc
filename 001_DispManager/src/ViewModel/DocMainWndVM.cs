using System;
using System.Collections.ObjectModel;

namespace DispManager.ViewModel
{
    /// <summary>
    /// Carries the new value of SelectedFixTextIndex.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public int ChangedIntVal { get; set; }
    }

    /// <summary>
    /// View model of the document main window.
    /// </summary>
    public class DocMainWndVM : ViewModelBase
    {
        // Identifies the index of selected text in list of fixed texts
        private int _selectedFixTextIndex = -1;

        // List of names in ComboBox
        private ObservableCollection<string> _fixTextNames = new ObservableCollection<string>(); 
        private bool _autoPage;
        private bool _fixTextMode;
        private bool _connected;
        private bool _xcBoard;

        #region Events
        /// <summary>
        /// Occurs when selected fix text index changed .
        /// </summary>
        public event EventHandler<ValueChangedEventArgs> FixTextIndexChanged;
        /// <summary>
        /// Raises the <see cref="E:FixTextIndexChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DispManager.ViewModel.ValueChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnFixTextIndexChanged(ValueChangedEventArgs e)
        {
            // Checking for null avoids an exception when nobody has subscribed.
            if (FixTextIndexChanged != null)
            {
                FixTextIndexChanged(this, e);
            }
        }
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="DocMainWndVM"/> class.
        /// </summary>
        public DocMainWndVM()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether Document has auto paging for all texts
        /// </summary>
        public bool AutoPage
        {
            get { return _autoPage; }
            set
            {
                if (value != _autoPage)
                {
                    _autoPage = value;
                    RaisePropertyChanged("AutoPage");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether fixed text is displayed instead of displayed text.
        /// </summary>
        public bool FixTextMode
        {
            get { return _fixTextMode; }
            set
            {
                if (value != _fixTextMode)
                {
                    _fixTextMode = value;
                    RaisePropertyChanged("FixTextMode");
                }
            }
        }

        /// <summary>
        /// The index of the selected fixed text, where -1 means none. On a change,
        /// FixTextIndexChanged is raised before PropertyChanged.
        /// </summary>
        public int SelectedFixTextIndex
        {
            get { return _selectedFixTextIndex; }
            set
            {
                if (value != _selectedFixTextIndex)
                {
                    // The value is stored before the event fires, so handlers that read the
                    // property see the new index.
                    _selectedFixTextIndex = value;

                    ValueChangedEventArgs args = new ValueChangedEventArgs();
                    args.ChangedIntVal = _selectedFixTextIndex;
                    OnFixTextIndexChanged(args);

                    RaisePropertyChanged("SelectedFixTextIndex");
                }
            }
        }

        /// <summary>
        /// The collection instance is kept for the view model's lifetime and only refilled, so
        /// bindings to it stay attached.
        /// </summary>
        public ObservableCollection<string> FixTextNames
        {
            // Explanation in class ViewModelBase
            // In most of my examples I set the setter to private   
            // but in the case of Lists, there's a huge "gotcha"   
            // If you do not remove all the items,   
            // and add the items to the list   
            // you'll blow up the connection between the 
            //ListBoxes/Grids    

            get { return _fixTextNames;}
            // A private setter, so callers cannot replace the bound collection.
            private set { _fixTextNames = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool Connected
        {
            get
            {
                return _connected;
            }
            set
            {
                if (value != _connected)
                {
                    _connected = value;
                    RaisePropertyChanged("Connected");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="SXDisplay.XC50.XC50CPU"/> or <see cref="SXDisplay.XC40.XC40CPU"/> is currently attached
        /// </summary>
        /// <value><c>true</c> if <see cref="SXDisplay.XC50.XC50CPU"/> is attached; otherwise, <c>false</c>.</value>
        public bool XcBoard
        {
            get { return _xcBoard; }
            set
            {
                if (value != _xcBoard)
                {
                    _xcBoard = value;
                    RaisePropertyChanged("XcBoard");
                }
            }
        }

        /// <summary>
        /// Updates the fix text names.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when <paramref name="count"/> is less than 0.</exception> 
        public void UpdateFixTextNames(int count)
        {

            // Zero is allowed and leaves the list empty.
            if (count < 0) throw new ArgumentOutOfRangeException("count");

            // The list is rebuilt only when the count changes. For example, a count of 3 gives
            // "Text 0", "Text 1", "Text 2".
            if (count == FixTextNames.Count) return;

            // The list is cleared and refilled in place instead of replaced, so the ComboBox
            // binding survives.
            FixTextNames.Clear();
            for(int i = 0; i < count; i++)
            {
                string name = String.Format("Text {0}",i);
                FixTextNames.Add(name);
            }

       
        }
     
    }
}
