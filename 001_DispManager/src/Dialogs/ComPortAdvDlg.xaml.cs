/*
 * Lets the user edit a serial port's parity, data bits, stop bits and handshake stored in a
 * CommunicationTabData DataContext. The selection in each of the four range lists is held by that
 * list's default collection view. On load the views are moved to the stored values, and the
 * Default button moves them to the Default* properties. OK copies each view's current item back
 * into the data and closes with true, while Cancel closes with false and writes nothing.
 * DataContext must be a CommunicationTabData before the window loads or a command runs.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DispManager.Dialogs.Data.DisplayProperties;

namespace DispManager.Dialogs {
    public partial class ComPortAdvDlg {    
        public ComPortAdvDlg() {
            InitializeComponent();
        }

        public bool EnableCancelBtn => true;

        /// <summary>
        /// These four values are used only by the Default button, so the caller sets them before
        /// the user can click it.
        /// </summary>
        public Parity DefaultParity { get; set; }

        public int DefaultDataBits { get; set; }

        public StopBits DefaultStopBits { get; set; }

        public Handshake DefaultHandshake { get; set; }

        /// <summary>
        /// Seeds the selections from the values already stored, so the dialog opens showing the
        /// current settings.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            var curCommunicationTabData = DataContext as CommunicationTabData;
            SetCurrentStopBits(curCommunicationTabData.StopBits);
            SetCurrentHandshake(curCommunicationTabData.Handshake);
            SetCurrentParity(curCommunicationTabData.Parity);
            SetCurrentDataBits(curCommunicationTabData.DataBits);
        }

        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Reads back each view's CurrentItem and casts it, so every view needs a current item
        /// here, or the cast fails.
        /// </summary>
        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            var curCommunicationTabData = DataContext as CommunicationTabData;
            ICollectionView curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.StopBitsRange);
            curCommunicationTabData.StopBits = ((StopBitsName)curView.CurrentItem).Value;
            curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.HandshakeRange);
            curCommunicationTabData.Handshake = ((HandshakeName)curView.CurrentItem).Value;
            curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.ParityRange);
            curCommunicationTabData.Parity = ((ParityName)curView.CurrentItem).Value;
            curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.DataBitsRange);
            // DataBitsRange holds plain ints, so the item is unboxed directly instead of going
            // through a name wrapper.
            curCommunicationTabData.DataBits = (int)curView.CurrentItem;
            // Setting DialogResult closes a dialog shown with ShowDialog and returns this value to
            // the caller.
            DialogResult = true;
        }

        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            DialogResult = false;
        }

        /// <summary>
        /// Changes only the selections. The data object keeps its values until OK copies them
        /// across.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e) {
            SetCurrentParity(DefaultParity);
            SetCurrentDataBits(DefaultDataBits);
            SetCurrentStopBits(DefaultStopBits);
            SetCurrentHandshake(DefaultHandshake);
        }

        /// <summary>
        /// Finds the range entry whose Value matches and makes that stored instance current. For
        /// example, Parity.Even selects the ParityName in ParityRange holding Even.
        /// </summary>
        private void SetCurrentParity(Parity curParity) {
            var curCommunicationTabData = DataContext as CommunicationTabData;
            ICollectionView curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.ParityRange);
            var tmpParityName = new ParityName { Value = curParity, Name = "" };
            ParityName curParityName = curCommunicationTabData.ParityRange.Find(parityName => parityName.Value == tmpParityName.Value);
            // A value with no entry in the range is rejected instead of leaving the view with no
            // selection.
            if (curParityName == null) {
                throw new InvalidOperationException("curParityNameName == null");
            }
            curView.MoveCurrentTo(curParityName);
        }

        /// <summary>
        /// The int is matched against the range's own items. If it is not in DataBitsRange, the
        /// view is left with no current item.
        /// </summary>
        private void SetCurrentDataBits(int curDataBits) {
            var curCommunicationTabData = DataContext as CommunicationTabData;
            ICollectionView curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.DataBitsRange);
            curView.MoveCurrentTo(curDataBits);
        }

        /// <summary>
        /// Uses the same lookup and error rule as SetCurrentParity, applied to StopBitsRange.
        /// </summary>
        private void SetCurrentStopBits(StopBits curStopBits) {
            var curCommunicationTabData = DataContext as CommunicationTabData;
            ICollectionView curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.StopBitsRange);
            var tmpStopBitsName = new StopBitsName { Value = curStopBits, Name = "" };
            StopBitsName curStopBitsName = curCommunicationTabData.StopBitsRange.Find(stopBitsName => stopBitsName.Value == tmpStopBitsName.Value);
            if (curStopBitsName == null) {
                throw new InvalidOperationException("curStopBitsName == null");
            }
            curView.MoveCurrentTo(curStopBitsName);
        }

        /// <summary>
        /// Uses the same lookup and error rule as SetCurrentParity, applied to HandshakeRange.
        /// </summary>
        private void SetCurrentHandshake(Handshake curHandshake) {
            var curCommunicationTabData = DataContext as CommunicationTabData;
            ICollectionView curView = CollectionViewSource.GetDefaultView(curCommunicationTabData.HandshakeRange);
            var tmpHandshakeName = new HandshakeName { Value = curHandshake, Name = "" };
            HandshakeName curHandshakeName = curCommunicationTabData.HandshakeRange.Find(handshakeName => handshakeName.Value == tmpHandshakeName.Value);
            if (curHandshakeName == null) {
                throw new InvalidOperationException("curHandshakeNameName == null");
            }
            curView.MoveCurrentTo(curHandshakeName);
        }
    }
}
