/*
 * Backs a device scan dialog: StartScan clears earlier results and starts a UdpScanner, whose
 * Response events add one display row per newly seen IP address and whose ScanFinished event
 * clears ScanInProgress. Both handlers may be raised off the UI thread, so each re-posts itself to
 * the WPF dispatcher before touching shared state. ScanInProgress gates StartScanCmd, and Closing
 * stops a running scan.
 */
using DispManager.Communication.Scanner;
using DispManager.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace DispManager.Dialogs.Data
{
    internal class DispScannerData : DlgDataBase
    {
        public DispScannerData()
        {
            _displayItems = new ObservableCollection<DisplayItem>();
            _displayItemsView = new ListCollectionView(_displayItems);

            _scanner = new UdpScanner(13316, 4800);
            _scanner.RequestRetry = 3;
            _scanner.RequestWait = 2000;
            _scanner.BroadcastRequest = MoxaResponseParser.RequestBytes;
            _scanner.ResponseParser = new MoxaResponseParser();
            // Handlers are attached once here, and each later StartScan reuses the same scanner
            // and subscriptions.
            _scanner.Response += HandleScanResponse;
            _scanner.ScanFinished += HandleScanFinished;
        }

        public bool ScanInProgress
        {
            get { return _scanInProgress; }
            set
            {
                if (_scanInProgress != value)
                {
                    _scanInProgress = value;
                    RaisePropertyChanged("ScanInProgress");
                }
            }
        }

        public ListCollectionView DisplayItemsView
        {
            get { return _displayItemsView; }
        }

        public ICommand StartScanCmd
        {
            get
            {
                if (_startScanCmd == null)
                {
                    // Can-execute reads the field, so the command is disabled while a scan runs;
                    // this is re-read after HandleScanFinished asks WPF to requery.
                    _startScanCmd = new RelayCommand(StartScan, () => { return !_scanInProgress; });
                }

                return _startScanCmd;
            }
        }

        public void Closing()
        {
            if (ScanInProgress)
            {
                _scanner.StopRequest();
                ScanInProgress = false;
            }
        }

        public void StartScan()
        {
            // Set before the request starts so the command is already disabled; clearing
            // _moxaDevices too lets a device found in an earlier scan be listed again.
            ScanInProgress = true;
            _displayItems.Clear();
            _moxaDevices.Clear();

            _scanner.StartRequest();
        }

        private void HandleScanFinished(object sender, UdpScanFinishedEventArgs e)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                ScanInProgress = false;
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                // Re-posts the same call to the UI thread, where CheckAccess is true and the
                // branch above runs.
                Action<object, UdpScanFinishedEventArgs> fwd = HandleScanFinished;
                Application.Current.Dispatcher.BeginInvoke(fwd, new object[] { sender, e });
            }
        }

        private void HandleScanResponse(object sender, UdpResponseEventArgs e)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                // The cast assumes the scanner's parser yields MoxaResponseEventArgs; any other
                // args type throws InvalidCastException here.
                MoxaResponseEventArgs moxaDev = (MoxaResponseEventArgs)e;
                if(_moxaDevices.Find((item) => item.IpAdr == moxaDev.IpAdr) == null)
                {
                    _moxaDevices.Add(moxaDev);
                    DisplayItem displayItem = new DisplayItem()
                    {
                        IpAdr = moxaDev.IpAdr, MacAdr = moxaDev.MacAdr
                    };
                    _displayItems.Add(displayItem);
                }
            }
            else
            {
                Action<object, UdpResponseEventArgs> fwd = HandleScanResponse;
                Application.Current.Dispatcher.BeginInvoke(fwd, new Object[] { sender, e });
            }
            
        }

        class DisplayItem
        {
            public DisplayItem()
            {
                IpAdr = "";
                MacAdr = "";
            }
            public string IpAdr { get; set; }
            public string MacAdr { get; set; }
        }

        ObservableCollection<DisplayItem> _displayItems;
        ListCollectionView _displayItemsView;
        UdpScanner _scanner;
        bool _scanInProgress;
        ICommand _startScanCmd;
        List<MoxaResponseEventArgs> _moxaDevices = new List<MoxaResponseEventArgs>();
    }
}
