/*
 * Data object bound to a display settings tab, holding the paging interval, the brightness, their
 * enabled flags and their allowed ranges. Each notifying setter returns early when the value is
 * unchanged, so RaisePropertyChanged fires only on a real change and the bound view does not get
 * redundant updates. The Min and Max bounds are plain auto-properties that raise no notification,
 * so changing them after binding is not announced to the view.
 */
namespace DispManager.Dialogs.Data.DisplayProperties
{
    public class DisplayTabData : DlgDataBase
    {
        #region prop
        int _pagingInterval;
        public int PagingInterval
        {
            get { return _pagingInterval; }
            set
            {
                if (value == _pagingInterval)
                {
                    return;
                }
                _pagingInterval = value;
                RaisePropertyChanged("PagingInterval");
            }
        }

        int _brightness;
        public int Brightness
        {
            get { return _brightness; }
            set
            {
                if (value == _brightness)
                {
                    return;
                }
                _brightness = value;
                RaisePropertyChanged("Brightness");
            }
        }

        /// <summary>
        /// Set these before the view binds: later changes raise no PropertyChanged.
        /// </summary>
        public int MinPagingInterval { get; set; }
        public int MaxPagingInterval { get; set; }
        public int MinBrightness { get; set; }
        public int MaxBrightness { get; set; }

        bool _pagingIntervalEnabled;
        public bool PagingIntervalEnabled
        {
            get { return _pagingIntervalEnabled; }
            set
            {
                if (value == _pagingIntervalEnabled)
                {
                    return;
                }
                _pagingIntervalEnabled = value;
                RaisePropertyChanged("PagingIntervalEnabled");
            }
        }

        bool _brightnessEnabled;
        public bool BrightnessEnabled
        {
            get { return _brightnessEnabled; }
            set
            {
                if (value == _brightnessEnabled)
                {
                    return;
                }
                _brightnessEnabled = value;
                RaisePropertyChanged("BrightnessEnabled");
            }
        }

        #endregion
    }
}
