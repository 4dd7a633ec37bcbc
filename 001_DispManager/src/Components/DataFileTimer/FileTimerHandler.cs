using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using DispManager.Components.ExternalData;
using DispManager.Dialogs;

namespace DispManager.Components.DataFileTimer
{
    /// <summary>
    /// Reads the data file of each due FileTimerItem of its display, parses it and hands the data
    /// to the display through Updated, on the display's dispatcher.
    /// </summary>
    internal class FileTimerHandler
    {
        private DispatcherObject _owner;
        private IFileTimer _fileTimer;
        private ExtDataFileLoader _loader = new ExtDataFileLoader();
        private List<IExtDataParser> _parsers = new List<IExtDataParser>();
        private object _sync = new object();
        /// <summary>
        /// The item whose file is being read; one at a time.
        /// </summary>
        private FileTimerItem _item;

        /// <param name="owner">The display; Updated is raised on its dispatcher.</param>
        /// <param name="targetId">Only items with this TargetID are handled.</param>
        public FileTimerHandler(DispatcherObject owner, string targetId)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (targetId == null)
                throw new ArgumentNullException("targetId");

            _owner = owner;
            TargetID = targetId;
            Encoding = Encoding.Default;
            MaxErrors = 10;
            LoadErrMsgFactor = 3;
            TimedMsgSpan = 10;
            _loader.DataLoaded += HandleDataLoaded;
        }

        public string TargetID { get; private set; }

        /// <summary>
        /// Encoding of the data files.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Failed updates in a row after which the user is told (a timed message).
        /// </summary>
        public int MaxErrors { get; set; }

        /// <summary>
        /// A file that cannot be read is told only after MaxErrors * LoadErrMsgFactor failures.
        /// </summary>
        public int LoadErrMsgFactor { get; set; }

        /// <summary>
        /// Seconds the error message stays open.
        /// </summary>
        public int TimedMsgSpan { get; set; }

        /// <summary>
        /// The timer whose due items are handled; null detaches the handler.
        /// </summary>
        public IFileTimer FileTimer
        {
            get { return _fileTimer; }
            set
            {
                if (_fileTimer != null)
                    _fileTimer.ItemDueEvent -= HandleItemDue;
                _fileTimer = value;
                if (_fileTimer != null)
                    _fileTimer.ItemDueEvent += HandleItemDue;
            }
        }

        /// <summary>
        /// Adds a parser; the data of the first parser that succeeds is handed on. Without parser
        /// the file text is handed on.
        /// </summary>
        public void AddParser(IExtDataParser parser)
        {
            if (parser == null)
                throw new ArgumentNullException("parser");
            _parsers.Add(parser);
        }

        public event EventHandler<FileTimerUpdateEventArgs> Updated;

        private void HandleItemDue(object sender, FileTimerEventArgs e)
        {
            if (e.Item.TargetID != TargetID)
                return;

            lock (_sync)
            {
                if (_item != null)
                    return;
                _item = e.Item;
                _item.InProcess = true;
                _loader.Encoding = Encoding;
                if (_loader.GetDataAsync(_item.FilePath) == false)
                {
                    _item.InProcess = false;
                    _item = null;
                }
            }
        }

        private void HandleDataLoaded(object sender, DataLoadedEventArgs e)
        {
            _owner.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<DataLoadedEventArgs>(ProcessData), e);
        }

        private void ProcessData(DataLoadedEventArgs e)
        {
            FileTimerItem item;
            lock (_sync)
            {
                item = _item;
            }

            bool result = false;
            string error = e.Error;
            int maxErrors = MaxErrors * LoadErrMsgFactor;
            if (e.Result)
            {
                maxErrors = MaxErrors;
                FileTimerUpdateEventArgs args = Parse(e.Data, ref error);
                if (args != null)
                {
                    OnUpdated(args);
                    result = args.Result;
                }
            }

            if (result)
            {
                item.ErrCount = 0;
            }
            else if (++item.ErrCount >= maxErrors)
            {
                item.ErrCount = 0;
                ShowError(item.FilePath + "\r\n" + error);
            }

            lock (_sync)
            {
                item.InProcess = false;
                _item = null;
            }
        }

        private FileTimerUpdateEventArgs Parse(string data, ref string error)
        {
            if (_parsers.Count == 0)
                return new FileTimerUpdateEventArgs(data, "");

            foreach (IExtDataParser parser in _parsers)
            {
                if (parser.Parse(data))
                    return new FileTimerUpdateEventArgs(parser.Data, parser.DataDescriptor);
                error = parser.Error;
            }
            return null;
        }

        private void ShowError(string message)
        {
            TimedDlg dlg = new TimedDlg();
            dlg.Owner = Application.Current.MainWindow;
            dlg.Message = message;
            dlg.Seconds = TimedMsgSpan;
            dlg.Image = MessageBoxImage.Error;
            dlg.Show();
        }

        protected virtual void OnUpdated(FileTimerUpdateEventArgs args)
        {
            EventHandler<FileTimerUpdateEventArgs> handler = Updated;
            if (handler != null)
                handler(this, args);
        }
    }
}
