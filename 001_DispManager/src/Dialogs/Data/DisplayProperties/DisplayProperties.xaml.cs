using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace DispManager.Dialogs.Data.DisplayProperties
{
    /// <summary>
    /// Represent stop bits and their name.
    /// </summary>
    public class StopBitsName 
    {
        /// <summary>
        /// Gets or sets the stop bits value.
        /// </summary>
        public StopBits Value { get; set; }

        /// <summary>
        /// Gets or sets the stop bits name.
        /// </summary>
        public String Name { get; set; }
    }

    /// <summary>
    /// Represent parity and their name.
    /// </summary>
    public class ParityName
    {
        /// <summary>
        /// Gets or sets the parity value.
        /// </summary>
        public Parity Value { get; set; }

        /// <summary>
        /// Gets or sets the parity name.
        /// </summary>
        public String Name { get; set; }
    }

    /// <summary>
    /// Represent handshake and their name.
    /// </summary>
    public class HandshakeName
    {
        /// <summary>
        /// Gets or sets the handshake value.
        /// </summary>
        public Handshake Value { get; set; }

        /// <summary>
        /// Gets or sets the handshake name.
        /// </summary>
        public String Name { get; set; }
    }

    /// <summary>
    /// Backing data for the communication tab of the display properties dialog; raises change
    /// notification only for the properties with explicit setters.
    /// </summary>
    public class CommunicationTabData : DlgDataBase
    {
        /// <summary>
        /// Serial, network and modem flags are stored independently; nothing in this class keeps
        /// exactly one of them set.
        /// </summary>
        bool _serialCom;
        bool _tcpCom;
        bool _modemCom;
        bool _devAdrEnabled;

        int[] _baudRateRange;
        string[] _comPortRange;
        string[] _modemPortRange;

        int _deviceAdr;
        int _minDevAdr;
        int _maxDevAdr;

        bool _devAdrLen1;
        bool _devAdrLen2;
        bool _devAdrLen3;

        bool _comTabEnabled;

        private string _modemInitExt;
        private int _modemConnectTout;
        private int _modemAutoDisconnectTime;

        public CommunicationTabData()
        {
            // The range lists start empty rather than null so bindings and callers can add items
            // right away.
            StopBitsRange = new List<StopBitsName>();
            ParityRange = new List<ParityName>();
            HandshakeRange = new List<HandshakeName>();
        }
                      


        #region Properties
        
        public bool SerialCom
        {
            get { return _serialCom; }
            set
            {
                // Equal values return early so no change notification is raised without a real
                // change.
                if (value == _serialCom)
                    return;
                _serialCom = value;
                RaisePropertyChanged("SerialCom");
            }
        }

        public bool TcpCom
        {
            get { return _tcpCom; }
            set
            {
                if (value == _tcpCom)
                    return;
                _tcpCom = value;
                RaisePropertyChanged("TcpCom");
            }
        }

        public bool ModemCom
        {
            get { return _modemCom; }
            set
            {
                if (value == _modemCom)
                    return;
                _modemCom = value;
                RaisePropertyChanged("ModemCom");
            }
        }

        public int DeviceAdr
        {
            get { return _deviceAdr; }
            set
            {
                if (value == _deviceAdr)
                    return;
                _deviceAdr = value;
                RaisePropertyChanged("DeviceAdr");
            }
        }

        public bool DevAdrEnabled
        {
            get { return _devAdrEnabled; }
            set
            {
                if (_devAdrEnabled == value)
                    return;
                _devAdrEnabled = value;
                RaisePropertyChanged("DevAdrEnabled");
            }
        }

        public int MinDevAdr
        {
            get { return _minDevAdr; }
            set
            {
                if (_minDevAdr == value)
                    return;
                _minDevAdr = value;
                RaisePropertyChanged("MinDevAdr");
            }
        }

        public int MaxDevAdr
        {
            get { return _maxDevAdr; }
            set
            {
                if (_maxDevAdr == value)
                    return;
                _maxDevAdr = value;
                RaisePropertyChanged("MaxDevAdr");
            }
        }

        /// <summary>
        /// Gets or sets the beudrate.
        /// </summary>
        public Int32 Baudrate { get; set; }

        /// <summary>
        /// Gets or sets the baudrate range.
        /// </summary>
        public int[] BaudRateRange
        {
            get { return _baudRateRange; }
            set { _baudRateRange = value; }
        }

        /// <summary>
        /// Gets or sets the com port.
        /// </summary>
        public String ComPort{ get; set; }

        /// <summary>
        /// Gets or sets the com port range.
        /// </summary>
        public string[] ComPortRange
        {
            get { return _comPortRange; }
            set { _comPortRange = value; }
        }

        public String ModemPort { get; set; }

        public string[] ModemPortRange
        {
            get { return _modemPortRange; }
            set { _modemPortRange = value; }
        }

        /// <summary>
        /// Gets or sets the call number.
        /// </summary>
        public String CallNumber { get; set; }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        public String IpAdr { get; set; }

        /// <summary>
        /// Gets or sets the tcp port.
        /// </summary>
        public int TcpPort { get; set; }

        /// <summary>
        /// Gets or sets the minimum tcp port.
        /// </summary>
        public int MinTcpPort { get; set; }

        /// <summary>
        /// Gets or sets the maximum tcp port.
        /// </summary>
        public int MaxTcpPort { get; set; }

        /// <summary>
        /// Gets or sets whether device address length is 1 needed.
        /// </summary>
        public bool DevAdrLen1
        {
            // Choosing an address length caps MaxDevAdr to the largest number of that many digits,
            // for example length 2 gives 99; clearing a length leaves the cap unchanged.
            get { return _devAdrLen1; }
            set
            {
                // The field is set without change notification, and it is set before the check so
                // reading it back always shows the latest choice.
                _devAdrLen1 = value;
                if (_devAdrLen1)
                {
                    MaxDevAdr = 9;
                    // Clamps the current address down to the new cap, for example 150 becomes 99
                    // when switching to length 2.
                    AdaptDevAdr();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether device address length is 2 needed.
        /// </summary>
        public bool DevAdrLen2
        {
            get { return _devAdrLen2; }
            set
            {
                _devAdrLen2 = value;
                if (_devAdrLen2)
                {
                    MaxDevAdr = 99;
                    AdaptDevAdr();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether device address length is 3 needed.
        /// </summary>
        public bool DevAdrLen3
        {
            get { return _devAdrLen3; }
            set
            {
                _devAdrLen3 = value;
                if (_devAdrLen3)
                {
                    MaxDevAdr = 999;
                    AdaptDevAdr();
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of available stop bits.
        /// </summary>
        public List<StopBitsName> StopBitsRange { get; set; }

        /// <summary>
        /// Gets or sets the stop bits.
        /// </summary>
        public StopBits StopBits { get; set; }

        /// <summary>
        /// Gets or sets the list of available parity.
        /// </summary>
        public List<ParityName> ParityRange { get; set; }

        /// <summary>
        /// Gets or sets the parity.
        /// </summary>
        public Parity Parity { get; set; }

        /// <summary>
        /// Gets or sets the list of available handshake values.
        /// </summary>
        public List<HandshakeName> HandshakeRange { get; set; }

        /// <summary>
        /// Gets or sets the handshake.
        /// </summary>
        public Handshake Handshake { get; set; }

        /// <summary>
        /// Gets or sets the range of databits.
        /// </summary>
        public int[] DataBitsRange { get; set; }

        /// <summary>
        /// Gets or sets the databits.
        /// </summary>
        public int DataBits { get; set; }
        #endregion

        /// <summary>
        /// Only lowers DeviceAdr toward MaxDevAdr; an address below MinDevAdr is left as it is.
        /// </summary>
        private void AdaptDevAdr()
        {
            if (DeviceAdr > MaxDevAdr)
                DeviceAdr = MaxDevAdr;
        }

        public bool ComTabEnabled
        {
            get { return _comTabEnabled; }
            set
            {
                if (value == _comTabEnabled)
                    return;
                _comTabEnabled = value;
                RaisePropertyChanged("ComTabEnabled");
            }
        }

        public string ModemInitExt
        {
            get { return _modemInitExt; }
            set
            {
                if (value == _modemInitExt)
                    return;
                _modemInitExt = value;
                RaisePropertyChanged("ModemInitExt");
            }
        }

        public int ModemConnectTout
        {
            get { return _modemConnectTout; }
            set
            {
                if (value == _modemConnectTout)
                    return;
                _modemConnectTout = value;
                RaisePropertyChanged("ModemConnectTout");
            }
        }

        public int MinModemConnectTout { get; set; }

        public int MaxModemConnectTout { get; set; }



        /// <summary>
        ///Modem auto disconnect time, 0 = no auto disconnect
        /// </summary>
        public int ModemAutoDisconnectTime
        {
            get { return _modemAutoDisconnectTime; }
            set
            {
                if (value == _modemAutoDisconnectTime)
                    return;
                _modemAutoDisconnectTime = value;
                RaisePropertyChanged("ModemAutoDisconnectTime");
            }
        }

        /// <summary>
        /// Gets or sets the minimum MODEM AUTO DISCONNECT TIME.
        /// </summary>
        public int MinModemAutoDisconnectTime { get; set; }

        /// <summary>
        /// Gets or sets the maximum modem auto disconnect time.
        /// </summary>
        public int MaxModemAutoDisconnectTime { get; set; }
    }
}
