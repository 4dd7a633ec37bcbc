/*
 * Backs a dialog that keeps a list of TCP connection entries and two input fields for adding a new
 * one. The list is an observable collection wrapped in a ListCollectionView. The view's current
 * item decides what DeleteCurrent removes and what IsTcpConnectionItemSelected reports. The input
 * properties raise change notifications through DlgDataBase, and AddNew turns them into a
 * disconnected entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using DispManager.Components.Data;
using DispManager.Components.Helper;

namespace DispManager.Dialogs.Data
{
    class TcpConnectionData : DlgDataBase
    {
        ObservableCollection<TcpConnectionItem> _tcpConnectionItems;
        ListCollectionView _tcpConnectionItemsView;

        string _newIpAdr;
        string _newPort;

        public TcpConnectionData()
        {
            _tcpConnectionItems = new ObservableCollection<TcpConnectionItem>();
            _tcpConnectionItemsView = new ListCollectionView(_tcpConnectionItems);
            // IsTcpConnectionItemSelected has no backing field, so a change notification is raised
            // for it whenever the current item changes.
            _tcpConnectionItemsView.CurrentChanged += HandleTcpConnectionItemsCurrentChanged;
			// The inputs start as port 8000 on the loopback address.
			NewPort = "8000";
            NewIpAdr = "127.0.0.1";
        }
        /// <summary>
        /// Port bounds 1024 through 65535, exposed as read-only values.
        /// </summary>
        public int MinTcpPort
        {
            get { return 1024; }
        }
		public int MaxTcpPort 
		{
			get { return 65535; }
		}
        public ObservableCollection<TcpConnectionItem> TcpConnectionItems
        {
            get { return _tcpConnectionItems; }
        }
        public ListCollectionView TcpConnectionItemsView
        {
            get { return _tcpConnectionItemsView; }
        }
        public bool IsTcpConnectionItemSelected
        {
            get
            {
                TcpConnectionItem item = _tcpConnectionItemsView.CurrentItem as TcpConnectionItem;
                return (item != null);
            }
        }
        public string NewIpAdr
        {
            get { return _newIpAdr; }
            set 
            {
                // An unchanged value raises no notification. NewPort follows the same rule.
                if (value == _newIpAdr)
                {
                    return;
                }
                _newIpAdr = value;
                RaisePropertyChanged("NewIpAdr");
            }

        }
        public string NewPort
        {
            get { return _newPort; }
            set 
            { 
                if (value == _newPort)
                {
                    return;
                }
                _newPort = value;
                RaisePropertyChanged("NewPort");
            }
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when Contains finds an equal item. NewPort
        /// goes through Int32.Parse, so "8000" becomes 8000, while a non-numeric string throws
        /// FormatException and a value beyond the int range throws OverflowException.
        /// </summary>
        public bool AddNew()
        {
            TcpConnectionInfo tcpConnInfo = new TcpConnectionInfo()
            {
                Connected = false,
                IpAdr = NewIpAdr,
                Port = Int32.Parse(NewPort)
            };

            // A new entry always starts disconnected, so it gets the image for the disconnected
            // state.
            String bitmapSource = Tools.GetTcpConnectionImage(tcpConnInfo.Connected);

            TcpConnectionItem newItem = new TcpConnectionItem(tcpConnInfo, bitmapSource);

            if (_tcpConnectionItems.Contains(newItem))
            {
                return false;
            }

            _tcpConnectionItems.Add(newItem);
            return true;
        }
        public void DeleteCurrent()
        {
            // Nothing is removed when the view has no current item.
            TcpConnectionItem item = _tcpConnectionItemsView.CurrentItem as TcpConnectionItem;
            if (item != null)
            {
                _tcpConnectionItems.Remove(item);
            }
        }

        void HandleTcpConnectionItemsCurrentChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsTcpConnectionItemSelected");
        }
    }
}
