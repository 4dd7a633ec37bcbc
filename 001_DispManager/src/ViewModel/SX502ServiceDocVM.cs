/*
 * Document view model with two flags: a manual refresh signal and an auto-refresh switch that
 * starts on. Turning auto-refresh on first clears the signal, then raises the property
 * notification and the AutoRefreshChanged event.
 */
namespace DispManager.ViewModel {
    using DispManager.Components.Storage;
    using System;

    public class SX502ServiceDocVM : DocumentVM {
        bool _signalRefresh;
        bool _autoRefresh = true;

        public SX502ServiceDocVM(DisplayInfo dispInfo)
          : base(dispInfo) {
        }

        public bool SignalRefresh {
            get { return _signalRefresh; }
            set {
                if(value == _signalRefresh) { return; }
                _signalRefresh = value;
                RaisePropertyChanged("SignalRefresh");
            }
        }

        public bool AutoRefresh {
            get { return _autoRefresh; }
            set {
                if(value == _autoRefresh) { return; }
                _autoRefresh = value;
                if(_autoRefresh) { 
                  SignalRefresh  = false;   // ensure signal is off when auto is turned on.
                }
                RaisePropertyChanged("AutoRefresh");
                OnAutoRefreshChanged();
            }
        }
        public event EventHandler<EventArgs> AutoRefreshChanged;
        /// <summary>
        /// The event is raised after the property notification, so handlers already see the updated
        /// AutoRefresh and SignalRefresh values.
        /// </summary>
        protected virtual void OnAutoRefreshChanged() {
            if(AutoRefreshChanged != null) {
                AutoRefreshChanged(this, EventArgs.Empty);
            }
        }
    }
}
