/*
 * Converts between a stored DisplayInfo and the DisplayPropertiesData edited in the display
 * properties dialog. ToDisplayProperties builds a new dialog model in two steps: it first fills
 * the fixed choice lists and limits for the display and communication tabs, then copies the
 * current values and derives the enable flags from the IO mode. ToDisplayInfo writes the edited
 * values back into an existing DisplayInfo in place. In the dialog model, radio-style boolean
 * flags stand for the IO mode and the address length, and each direction converts between those
 * flags and the single stored values. The modem connect timeout is held in seconds in the dialog
 * and in milliseconds in DisplayInfo.
 */
namespace DispManager.Components
{
    using System;

    using DispManager.Components.Helper;
    using DispManager.Components.Storage;
    using DispManager.Dialogs.Data.DisplayProperties;

    class DisplayPropertiesDataConverter
    {
        #region Konstruktoren

        public DisplayPropertiesDataConverter()
        {
            // no-Op
        }

        #endregion

        #region public

        public DisplayPropertiesData ToDisplayProperties(DisplayInfo displayInfo)
        {
            if (displayInfo == null)
            {
                throw new ArgumentNullException("displayInfo");
            }
            DisplayPropertiesData data = new DisplayPropertiesData();
            InitDispTabData(data.DispTabData);
            InitComTabData(data.ComTabData);
            // Ranges and defaults are set before the values are copied, so the enable flags
            // derived from the display info overwrite the defaults set by InitDispTabData.
            DisplayInfoToDisplayProperties(data, displayInfo);
            return data;
        }

        /// <summary>
        /// Writes into the caller's displayInfo object instead of returning a new one; fields the
        /// dialog model does not cover keep their current values.
        /// </summary>
        public void ToDisplayInfo(DisplayPropertiesData displayProperties, DisplayInfo displayInfo)
        {
            if (displayProperties == null)
            {
                throw new ArgumentNullException("displayProperties");
            }
            PropertiesToDisplayInfo(displayProperties, displayInfo);
        }

        #endregion

        #region private
        private void InitDispTabData(DisplayTabData dispTabData)
        {
            // Brightness is limited to 0..1 and the paging interval to 1..300 seconds;
            // BrightnessEnabled is set true here but is later overwritten from the IO mode.
            dispTabData.PagingIntervalEnabled = true;
			dispTabData.BrightnessEnabled = true;
			dispTabData.MaxBrightness = 1;
			dispTabData.MinBrightness = 0;
			dispTabData.MaxPagingInterval = 300;
			dispTabData.MinPagingInterval = 1;
        }

        private void InitComTabData(CommunicationTabData comTabData)
        {
            // Baudrate
            comTabData.BaudRateRange = new int[] { 1200, 2400, 4800, 9600, 14400, 19200, 38400 };

            // ComPort
            comTabData.ComPortRange = System.IO.Ports.SerialPort.GetPortNames();
            // Port names come from the serial ports present on this machine when the dialog data
            // is built, so the list can be empty. They are then sorted with ComPortComparer.
            Array.Sort(comTabData.ComPortRange, new ComPortComparer());

            // StopBits
            comTabData.StopBitsRange.Add(new StopBitsName()
            {
                Value = System.IO.Ports.StopBits.One,
                Name = "1"
            });
            // Each entry pairs the enum value with the label shown in the dialog. The range lists
            // are appended to, so they must already exist on the new CommunicationTabData, and
            // this method must run only once per instance.
            comTabData.StopBitsRange.Add(new StopBitsName()
            {
                Value = System.IO.Ports.StopBits.OnePointFive,
                Name = "1.5"
            });
            comTabData.StopBitsRange.Add(new StopBitsName()
            {
                Value = System.IO.Ports.StopBits.Two,
                Name = "2"
            });

            // Parity
            comTabData.ParityRange.Add(new ParityName()
            {
                Value = System.IO.Ports.Parity.Even,
                Name = "Even"
            });
            comTabData.ParityRange.Add(new ParityName()
            {
                Value = System.IO.Ports.Parity.Mark,
                Name = "Mark"
            });
            comTabData.ParityRange.Add(new ParityName()
            {
                Value = System.IO.Ports.Parity.None,
                Name = "None"
            });
            comTabData.ParityRange.Add(new ParityName()
            {
                Value = System.IO.Ports.Parity.Odd,
                Name = "Odd"
            });
            comTabData.ParityRange.Add(new ParityName()
            {
                Value = System.IO.Ports.Parity.Space,
                Name = "Space"
            });

            // Handshake
            comTabData.HandshakeRange.Add(new HandshakeName()
            {
                Value = System.IO.Ports.Handshake.None,
                Name = "None"
            });
            comTabData.HandshakeRange.Add(new HandshakeName()
            {
                Value = System.IO.Ports.Handshake.RequestToSend,
                Name = "RTS/CTS"
            });
            comTabData.HandshakeRange.Add(new HandshakeName()
            {
                Value = System.IO.Ports.Handshake.XOnXOff,
                Name = "XOn/XOff"
            });

            // DataBits
            comTabData.DataBitsRange = new int[] { 5, 6, 7, 8 };

            // DeviceAdr
            comTabData.MinDevAdr = 0;

            // IP-Port
            comTabData.MinTcpPort = 1024;
            // TCP ports are restricted to 1024..65535, while the device address gets only a lower
            // bound of 0 here.
            comTabData.MaxTcpPort = 65535;

            // Modem
            comTabData.ModemPortRange = System.IO.Ports.SerialPort.GetPortNames();
            // The modem port list is a separate port scan, sorted the same way as the COM port
            // list.
            Array.Sort(comTabData.ModemPortRange, new ComPortComparer());
            // Connect timeout limits are in seconds (60..300), matching the seconds value produced
            // by DisplayInfoToDisplayProperties; the auto disconnect limits (0..900) apply to a
            // value that is copied without scaling.
            comTabData.MinModemConnectTout = 60;
            comTabData.MaxModemConnectTout = 300;
            comTabData.MinModemAutoDisconnectTime = 0;
            comTabData.MaxModemAutoDisconnectTime = 900;
        }

        private void DisplayInfoToDisplayProperties(DisplayPropertiesData dispProp, DisplayInfo dispInfo)
        {
            // DispTabData
            dispProp.DispTabData.Brightness = dispInfo.ViewInfo.Brightness;
            dispProp.DispTabData.PagingInterval = dispInfo.ViewInfo.PageDelay;
            // Broadcast mode disables brightness and the whole communication tab; every other mode
            // leaves them enabled.
            dispProp.DispTabData.BrightnessEnabled = (dispInfo.ComInfo.IOMode != IOMode.Broadcast);

            // ComTabData
            dispProp.ComTabData.TcpCom = (dispInfo.ComInfo.IOMode == IOMode.TCP);
            dispProp.ComTabData.SerialCom = (dispInfo.ComInfo.IOMode == IOMode.Serial);
            dispProp.ComTabData.ModemCom = (dispInfo.ComInfo.IOMode == IOMode.Modem);
            dispProp.ComTabData.ComTabEnabled = (dispInfo.ComInfo.IOMode != IOMode.Broadcast);
            dispProp.ComTabData.DevAdrEnabled = dispInfo.ComInfo.AdrEnabled;
            dispProp.ComTabData.DeviceAdr = dispInfo.ComInfo.DeviceAdr;
            // AdrDigits 2 sets only DevAdrLen2; a value outside 1..3 leaves all three flags false.
            dispProp.ComTabData.DevAdrLen1 = (dispInfo.ComInfo.AdrDigits == 1);
            dispProp.ComTabData.DevAdrLen2 = (dispInfo.ComInfo.AdrDigits == 2);
            dispProp.ComTabData.DevAdrLen3 = (dispInfo.ComInfo.AdrDigits == 3);
            // Only the first TCP entry is shown and edited, so GetTcpComInfo must return at least
            // one element.
            dispProp.ComTabData.IpAdr = dispInfo.GetTcpComInfo()[0].IpAdr;
            dispProp.ComTabData.TcpPort = dispInfo.GetTcpComInfo()[0].Port;
            dispProp.ComTabData.Baudrate = dispInfo.SerialComInfo.BaudRate;
            dispProp.ComTabData.ComPort = dispInfo.SerialComInfo.Port;
            dispProp.ComTabData.StopBits = dispInfo.SerialComInfo.StopBits;
            dispProp.ComTabData.Parity = dispInfo.SerialComInfo.Parity;
            dispProp.ComTabData.Handshake = dispInfo.SerialComInfo.Handshake;
            dispProp.ComTabData.DataBits = dispInfo.SerialComInfo.DataBits;
            dispProp.ComTabData.ModemPort = dispInfo.ModemComInfo.Port;
            dispProp.ComTabData.CallNumber = dispInfo.ModemComInfo.CallNumber;
            dispProp.ComTabData.ModemAutoDisconnectTime = dispInfo.ModemComInfo.AutoDisconnectTime;
            // Stored milliseconds become dialog seconds, for example 90000 becomes 90.
            dispProp.ComTabData.ModemConnectTout = dispInfo.ModemComInfo.ConnectTimeout / 1000;
            dispProp.ComTabData.ModemInitExt = dispInfo.ModemComInfo.ModemInitExt;
        }

        private void PropertiesToDisplayInfo(DisplayPropertiesData dispProp, DisplayInfo dispInfo)
        {
            // ViewInfo
            dispInfo.ViewInfo.Brightness = dispProp.DispTabData.Brightness;
            dispInfo.ViewInfo.PageDelay = dispProp.DispTabData.PagingInterval;

            // ComInfo
            if (dispProp.ComTabData.TcpCom)
            {
                dispInfo.ComInfo.IOMode = IOMode.TCP;
            }
            if (dispProp.ComTabData.SerialCom)
            {
                dispInfo.ComInfo.IOMode = IOMode.Serial;
            }
            if (dispProp.ComTabData.ModemCom)
            {
                dispInfo.ComInfo.IOMode = IOMode.Modem;
            }
            dispInfo.ComInfo.AdrEnabled = dispProp.ComTabData.DevAdrEnabled;
            dispInfo.ComInfo.DeviceAdr = dispProp.ComTabData.DeviceAdr;
            // The address length follows the same pattern: the last true flag wins, and if no flag
            // is set AdrDigits stays unchanged.
            if (dispProp.ComTabData.DevAdrLen1)
            {
                dispInfo.ComInfo.AdrDigits = 1;
            }
            if (dispProp.ComTabData.DevAdrLen2)
            {
                dispInfo.ComInfo.AdrDigits = 2;
            }
            if (dispProp.ComTabData.DevAdrLen3)
            {
                dispInfo.ComInfo.AdrDigits = 3;
            }

            // TCPComInfo
            dispInfo.GetTcpComInfo()[0].IpAdr = dispProp.ComTabData.IpAdr;
            dispInfo.GetTcpComInfo()[0].Port = dispProp.ComTabData.TcpPort;

            // SerialComInfo
            dispInfo.SerialComInfo.BaudRate = dispProp.ComTabData.Baudrate;
            dispInfo.SerialComInfo.Port = dispProp.ComTabData.ComPort;
            dispInfo.SerialComInfo.StopBits = dispProp.ComTabData.StopBits;
            dispInfo.SerialComInfo.Parity = dispProp.ComTabData.Parity;
            dispInfo.SerialComInfo.Handshake = dispProp.ComTabData.Handshake;
            dispInfo.SerialComInfo.DataBits = dispProp.ComTabData.DataBits;

            // ModemComInfo
            dispInfo.ModemComInfo.CallNumber = dispProp.ComTabData.CallNumber;
            dispInfo.ModemComInfo.Port = dispProp.ComTabData.ModemPort;
            dispInfo.ModemComInfo.AutoDisconnectTime = dispProp.ComTabData.ModemAutoDisconnectTime;
            // Dialog seconds are scaled back to milliseconds, for example 90 becomes 90000, which
            // reverses the read direction.
            dispInfo.ModemComInfo.ConnectTimeout = dispProp.ComTabData.ModemConnectTout * 1000;
            dispInfo.ModemComInfo.ModemInitExt = dispProp.ComTabData.ModemInitExt;
        }
        #endregion
    }
}
