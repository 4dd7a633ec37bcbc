/*
 * Holds the dialog state for an external serial port: the sorted list of COM port names present on
 * the machine, the chosen port, a description and an activation flag. The chosen port is kept as
 * the current item of the default collection view over ComPortRange, not in a field of its own.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Data;
using DispManager.Components.Helper;

namespace DispManager.Dialogs.Data
{
    public class ExtSerPortData : DlgDataBase
    {
        #region Fields

        string[] _comPortRange;
        string _comPort;
        bool _activatedEnabled;

        #endregion

        #region Construction

        public ExtSerPortData() 
        {
            // Lists the ports present when the dialog data is created; later plugged-in ports
            // appear only after ComPortRange is replaced.
            ComPortRange = SerialPort.GetPortNames();
            Array.Sort(ComPortRange, new ComPortComparer());
            ActivatedEnabled = true;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Currently selected COM port.
        /// </summary>
        public string ComPort
        {
            get 
            {
                // Reads the selection from the view, so it matches what bound controls show. No
                // selection yields an empty string.
                ICollectionView col = CollectionViewSource.GetDefaultView(ComPortRange);
                _comPort = col.CurrentItem as string;
                if (_comPort == null)
                {
                    _comPort = "";
                }
                return _comPort;
            }
            set 
            { 
                _comPort = value;
                ICollectionView col = CollectionViewSource.GetDefaultView(ComPortRange);
                // A name that is not in the range leaves the view without a current item, so the
                // getter then returns an empty string.
                col.MoveCurrentTo(_comPort);
            }
        }

        public string[] ComPortRange
        {
            get { return _comPortRange; }
            set
            {
                // A new array gets its own default view, so the previous selection is not carried
                // over.
                if (value == _comPortRange) { return; }
                _comPortRange = value;
                RaisePropertyChanged("ComPortRange");
            }
        }

        public string Description { get; set; }

        public bool Activated { get; set; }

        public bool ActivatedEnabled 
        { 
            get {return _activatedEnabled;} 
            set 
            {
                _activatedEnabled = value;
                RaisePropertyChanged("ActivatedEnabled");
            }
        }
        #endregion
    }
}
