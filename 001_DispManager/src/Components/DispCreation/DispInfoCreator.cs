using System;
using System.IO;
using System.IO.Ports;

using DispManager.Components.Storage;

namespace DispManager.Components.DispCreation
{
    /// <summary>
    /// Fabrik-Basisklasse zum Erzeugen von <see cref="DisplayInfo"/>
    /// </summary>
    abstract class DispInfoCreator
    {
        #region Public Member

        #region Consts

        /// <summary>
        /// Default Retrigger in f.
        /// </summary>
        public const int DEF_PAGE_DELAY = 5;

        /// <summary>
        /// % Zuwachs, Abnahme der Display-Helligkeit.
        /// </summary>
        public const int DEF_BRIGHTNESS = 0;

        /// <summary>
        /// Zeichenanzahl des Adressentelegrammes.
        /// </summary>
        public const int DEF_ADR_DIGITS = 2;

        /// <summary>
        /// Anzeige-Adresse.
        /// </summary>
        public const int DEF_DEVICE_ADR = 1;


        #region COM settings

        /// <summary>
        /// Bits per second.
        /// </summary>
        public const int DEF_BAUDRATE = 9600;

        /// <summary>
        /// COM-Port.
        /// </summary>
        public const string DEF_COM_PORT = "COM1";

        /// <summary>
        /// Bits per byte.
        /// </summary>
        public const int DEF_DATA_BITS = 8;

        /// <summary>
        /// StopBits per byte.
        /// </summary>
        public const StopBits DEF_STOP_BITS = StopBits.One;

        /// <summary>
        /// Handshake-Protokoll.
        /// </summary>
        public const Handshake DEF_HANDSHAKE = Handshake.None;

        /// <summary>
        /// Parity - Bit.
        /// </summary>
        public const Parity DEF_PARITY = Parity.None;

        /// <summary>
        /// IP-Adresse.
        /// </summary>
        public const string DEF_IP_ADR = "192.168.127.254";

        /// <summary>
        /// TCP-Port.
        /// </summary>
        public const int DEF_TCP_PORT = 8000;


        /// <summary>
        /// Bits per second.
        /// </summary>
        public const int DEF_MODEM_BAUDRATE = 115200;

        /// <summary>
        /// Com-Port.
        /// </summary>
        public const string DEF_MODEM_COM_PORT = "COM1";

        /// <summary>
        /// Bits per byte.
        /// </summary>
        public const int DEF_MODEM_DATA_BITS = 8;

        /// <summary>
        /// Stop Bits.
        /// </summary>
        public const StopBits DEF_MODEM_STOP_BITS = StopBits.One;

        /// <summary>
        /// Handshake-Protokoll.
        /// </summary>
        public const Handshake DEF_MODEM_HANDSHAKE = Handshake.RequestToSend;

        /// <summary>
        /// Parity Bit.
        /// </summary>
        public const Parity DEF_MODEM_PARITY = Parity.None;

        /// <summary>
        /// Defaultwert der zu wählenden Nummer.
        /// </summary>
        public const string DEF_MODEM_CALL_NUMBER = "123";


        /// <summary>
        /// Erweiterung der Modeminitialisierung.
        /// </summary>
        public const string DEF_MODEM_INIT_EXT = "M0";

        /// <summary>
        /// Timeout bei der Verbindungsaufnahme.
        /// </summary>
        public const int DEF_MODEM_CONNECT_TOUT = 90000;

        /// <summary>
        /// Timeout bei Warten über Antwortdaten.
        /// </summary>
        public const int DEF_MODEM_RESPONSE_TOUT = 1000;

        /// <summary>
        /// Defaultwert für Dauer, nach der Auto-Disconnect einsetzt
        /// </summary>
        public const int DEF_MODEM_AUTO_DISCONNECT_TIME = 60;

        #endregion
        #endregion
        #endregion

        #region Public Interface


        /// <summary>
        /// Startet Erzeugung der <see cref="DisplayInfo"/>s.
        /// </summary>
        /// <param name="dispDocType">Art des Display-Typs.</param>
        /// <returns>Informationen über den Anzeigetyp.</returns>
        public DisplayInfo GetDispInfo(DisplayDocType dispDocType)
        {
            // The base CreateDispInfo always throws, so each concrete creator must override it and
            // route to CreateDispDoc with its own type.
            return this.CreateDispInfo(dispDocType);
        }

        #endregion

        #region Protected member (part of Template Method Pattern)
        
        /// <summary>
        /// Nach Festlegung von DispInfo-Einstellungen abzuarbeiten.<br/>
        /// Ruft intern überschreibbare Funktionen zur Belegung der Einstellungen..
        /// Um Einstellungen zu setzen sind ggf. überschriebene Funktionen zu nutzen.
        /// <list type="table">
        ///     <listheader>
        ///         <term>Funktion</term><description>Parameter</description>
        ///     </listheader>
        ///     <item>
        ///         <term><see cref="SetViewInfo(DisplayInfo)"/></term><description>ViewInfo</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="dispDocType">Art des Display-Typs.</param>
        /// <returns>Anzeigenspezifike Display-Einstellungen.</returns>
        protected virtual DisplayInfo CreateDispInfo(DisplayDocType dispDocType)
        {
            // Reached only when a subclass does not override; the message carries the parameter
            // name, not its value.
            throw new NotSupportedException("dispDocType");
        }

        /// <summary>
        /// Erzeugung einer passenden Display-Informationsträgerklasse.
        /// </summary>
        /// <param name="dispDocType">Art des Display-Typs.</param>
        /// <param name="dispName">Spezifischer Name des Display-Typs.</param>
        /// <returns></returns>
        protected DisplayInfo CreateDispDoc(DisplayDocType dispDocType, string dispName)
        {
            // The name is stored as given; an empty name passes, only null is rejected.
            if (dispName == null)
                throw new ArgumentNullException("dispName");
            DisplayInfo dispInfo = new DisplayInfo();

            dispInfo.DisplayDoc = dispDocType;
            dispInfo.Name = dispName;
            // A freshly created info has no file yet, so the path starts empty rather than null.
            dispInfo.FullFileName = "";

            // Setzen der notwendigen Einstellungen
            SetViewInfo(dispInfo);
            // Order matters where hooks overlap: SetSXDispInfo runs before SetSDispInfo, and
            // SetComInfo sets the IO mode before the serial, TCP and modem hooks fill their own
            // blocks, so an override of a later hook sees the earlier results.
            SetSXDispInfo(dispInfo);
            SetSDispInfo(dispInfo);
            SetUserFont(dispInfo);
            SetComInfo(dispInfo);
            SetSerialCom(dispInfo);
            // Every created info gets exactly one TCP entry here unless a subclass overrides
            // SetTcpCom; the service factory later reads index 0 of this list.
            SetTcpCom(dispInfo);
            SetModemComInfo(dispInfo);
            SetDataPath(dispInfo);

            // Each call builds a new DisplayInfo, so repeated calls never share settings objects.
            return dispInfo;
        }

        #region Virtuelle (optionale) Creator Methoden
        
        /// <summary>
        /// Setzen der <see cref="DisplayViewInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        /// <see cref="SetDefViewInfo(DisplayInfo)"/>
        protected virtual void SetViewInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            this.SetDefViewInfo(dispInfo);
        }

        /// <summary>
        /// Setzen der <see cref="SDispInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected virtual void SetSDispInfo(DisplayInfo dispInfo)
        {
            // Default adds no number-display entries; subclasses add them.
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
        }


        /// <summary>
        /// Setzen der <see cref="SXDispInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected virtual void SetSXDispInfo(DisplayInfo dispInfo)
        {
            // Default adds no SX matrix entries; subclasses add them.
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
        }

        /// <summary>
        /// Setzen der <see cref="ComInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        /// <see cref="SetDefComInfo(DisplayInfo)"/>
        protected virtual void SetComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            this.SetDefComInfo(dispInfo);
        }

        /// <summary>
        /// Setzen der <see cref="SerialComInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        /// <see cref="SetDefSerialCom(DisplayInfo)"/>
        protected virtual void SetSerialCom(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            this.SetDefSerialCom(dispInfo);
        }

        /// <summary>
        /// Setzen der <see cref="TcpComInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected virtual void SetTcpCom(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Adds a new TCP entry with the default address and port; calling it twice would leave
            // two entries.
            dispInfo.AddTcpComInfo(DefTcpCom());
        }

        /// <summary>
        /// Setzen der <see cref="UserFontInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected virtual void SetUserFont(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Adds one user font pair pointing into the SXFonts folder next to the application
            // assembly.
            dispInfo.AddUserFont(DefUserFont());
        }

        /// <summary>
        /// Setzen der <see cref="ModemComInfo"/> Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected virtual void SetModemComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            this.SetDefModemComInfo(dispInfo);
        }

        /// <summary>
        /// Setzen der Datenpfad-Einstellungen.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected virtual void SetDataPath(DisplayInfo dispInfo)
        {
            // Default leaves the data path untouched; subclasses may set it.
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
        } 

        #endregion

        #endregion

        #region Private member

        /// <summary>
        /// Pfad in der sich die SX-Font befindet.
        /// </summary>
        /// <returns>SX-Font Datei.</returns>
        protected string DefFontPath()
        {
            // Resolves relative to the WPF resource assembly location, so the fonts folder must
            // sit beside that executable.
            return Path.GetDirectoryName(System.Windows.Application.ResourceAssembly.Location) + @"\SXFonts";
        }

        /// <summary>
        /// Default <see cref="UserFontInfo"/> Einstellung.
        /// </summary>
        protected UserFontInfo DefUserFont()
        {
            UserFontInfo ufi = new UserFontInfo();

            // Half-height and full-height fonts are separate files; both paths are set even if a
            // file does not exist.
            ufi.PathUserFontHalfHeight = this.DefFontPath() + @"\Acala7P.sxf";
            ufi.PathUserFontFullHeight = this.DefFontPath() + @"\Acala14.sxf";

            return ufi;
        }

        /// <summary>
        /// Default <see cref="TcpComInfo"/> Einstellung.
        /// Instanzt und belegt <see cref="TcpComInfo"/> mit den Default Einstellungen.
        /// </summary>
        /// <returns>Default <see cref="TcpComInfo"/>.</returns>
        protected TcpComInfo DefTcpCom()
        {
            TcpComInfo tcp = new TcpComInfo();

            tcp.IpAdr = DEF_IP_ADR;
            tcp.Port = DEF_TCP_PORT;

            return tcp;
        }

        /// <summary>
        /// Default <see cref="SerialCom"/> Einstellung.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected void SetDefSerialCom(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Writes into the existing SerialComInfo object; DisplayInfo must already have created
            // it, otherwise this throws NullReferenceException.
            dispInfo.SerialComInfo.BaudRate = DEF_BAUDRATE;
            dispInfo.SerialComInfo.DataBits = DEF_DATA_BITS;
            dispInfo.SerialComInfo.Handshake = DEF_HANDSHAKE;
            dispInfo.SerialComInfo.Parity = DEF_PARITY;
            dispInfo.SerialComInfo.Port = DEF_COM_PORT;
            dispInfo.SerialComInfo.StopBits = DEF_STOP_BITS;
        }

        /// <summary>
        /// Default <see cref="DisplayViewInfo"/> Einstellung.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected void SetDefViewInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            // Base default shows online text; number-display creators override this with noText.
            dispInfo.ViewInfo.TextMode = TextMode.onlineText;
            dispInfo.ViewInfo.PageDelay = DEF_PAGE_DELAY;
            dispInfo.ViewInfo.Brightness = DEF_BRIGHTNESS;
            dispInfo.ViewInfo.ZoomFactor = 1.0;
            dispInfo.ViewInfo.Zoomable = true;
        }

        /// <summary>
        /// Default <see cref="ComInfo"/> Einstellung.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected void SetDefComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");

            // Base default is a plain serial display with addressing off; the two-digit address 1
            // is only used once AdrEnabled is set.
            dispInfo.ComInfo.IOMode = IOMode.Serial;
            dispInfo.ComInfo.AdrDigits = DEF_ADR_DIGITS;
            dispInfo.ComInfo.DeviceAdr = DEF_DEVICE_ADR;
            dispInfo.ComInfo.AdrEnabled = false;
        }

        /// <summary>
        /// Default <see cref="ModemComInfo"/> Einstellung.
        /// </summary>
        /// <param name="dispInfo">Informationsträger für Display-Einstellungen, der mit Einstellungen belegt wird.</param>
        protected void SetDefModemComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
                throw new ArgumentNullException("dispInfo");
            // Writes into the existing ModemComInfo object, which must not be null; timeouts are
            // 90000 and 1000 and the modem uses RTS handshake unlike the plain serial default.
            dispInfo.ModemComInfo.AutoDisconnectTime = DEF_MODEM_AUTO_DISCONNECT_TIME;
            dispInfo.ModemComInfo.BaudRate = DEF_MODEM_BAUDRATE;
            dispInfo.ModemComInfo.CallNumber = DEF_MODEM_CALL_NUMBER;
            dispInfo.ModemComInfo.ConnectTimeout = DEF_MODEM_CONNECT_TOUT;
            dispInfo.ModemComInfo.DataBits = DEF_MODEM_DATA_BITS;
            dispInfo.ModemComInfo.Handshake = DEF_MODEM_HANDSHAKE;
            dispInfo.ModemComInfo.ModemInitExt = DEF_MODEM_INIT_EXT;
            dispInfo.ModemComInfo.ModemResponseTimeout = DEF_MODEM_RESPONSE_TOUT;
            dispInfo.ModemComInfo.Parity = DEF_MODEM_PARITY;
            dispInfo.ModemComInfo.Port = DEF_MODEM_COM_PORT;
            dispInfo.ModemComInfo.StopBits = DEF_MODEM_STOP_BITS;
        }

        #endregion
    }
}
