using DispManager;
using DispManager.Components.Storage;

namespace DispManager.DisplayWizard.Data
{
    // -------------------- class DispWizardData ---------------------
    /// <summary>
    /// Die Klasse <see cref="DispWizardData"/> enthält die Daten des Display-Wizards.
    /// </summary>
    public class DispWizardData
    {
        // ---------------------------------- Constructors -------------------------------
        /// <summary>
        /// erzeugt eine Instanz von <see cref="DispWizardData"/> 
        /// </summary>
        public DispWizardData()
        {
            // The option flags default to true so the wizard pages offer these choices unless a
            // caller turns them off. DataTypeEnabled and ModeModemEnabled are not set here and so
            // stay false. All other values keep their type defaults, for example TcpPort 0 and
            // IpAdr null.
            DispDimensionEnabled = true;
            ColorEnabled = true;
            ModeTextEnabled = true;
            ModeTcpEnabled = true;
            ModeComEnabled = true;
            // The serial page selects this rate in its list; 0 is not in it and selects nothing.
            Baudrate = Components.DispCreation.DispInfoCreator.DEF_BAUDRATE;
        }

        // ---------------------------------- Properties ---------------------------------

        /// <summary>
        /// Der zu verwendende Displaydokumenttyp
        /// </summary>
        public DisplayDocType DisplayDoc { get; set; }

        /// <summary>
        /// Die IP-Adresse des Displays/Converters in der Form "xxx.xxx.xxx.xxx"
        /// </summary>
        public string IpAdr { get; set; }

        /// <summary>
        /// Der Tcp-Port- für die Verbindung mit dem Display/Konverter.
        /// </summary>
        public int TcpPort { get; set; }

        /// <summary>
        /// Der verwendete Filefilter
        /// </summary>
        /// <remarks>Z.b. Name der XC4-Convertertabelle</remarks>
        public string FileFilter { get; set; }

        /// <summary>
        /// Das Verzeichnis für die neuen Display-Dateien.
        /// </summary>
        public string FilePath { get; set; }


        /// <summary>
        /// Der Anzeigename des neuen Displays.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Die Beschreibung des neuen Displays.
        /// </summary>
        public string DisplayDscr { get; set; }

        /// <summary>
        /// Die Dateiendung der neuen Display-Datendatei
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// Der vollständige Dateiname der neuen Display-Datendatei.
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// The number of display lines
        /// </summary>
        public int DisplayLines { get; set; }

        /// <summary>
        /// The number of display chars per line
        /// </summary>
        public int DispLineChars { get; set; }

        /// <summary>
        /// The Color Property of the display
        /// </summary>
        public bool ColorMulti { get; set; }

        /// <summary>
        /// Display color is red, if color is a single colored LED Display.
        /// </summary>
        public bool ColorRed { get; set; }

        /// <summary>
        /// Single coloured display: the converters' name of <see cref="ColorRed"/>.
        /// </summary>
        public bool ColorMono
        {
            // ColorMono has no storage of its own. Reading or writing it reads or writes ColorRed,
            // so setting one of the two always changes both.
            get { return ColorRed; }
            set { ColorRed = value; }
        }

        /// <summary>
        /// The serial port baudrate.
        /// </summary>
        public int Baudrate { get; set; }

        /// <summary>
        /// The serial port communication port e.g. "COM1"
        /// </summary>
        public string ComPort { get; set; }

        /// <summary>
        /// Allow online to the display
        /// </summary>
        public bool ModeOnline { get; set; }

        /// <summary>
        /// The display is a permanent display.
        /// </summary>
        public bool ModeFix { get; set; }

        /// <summary>
        /// The initializers' name of <see cref="ModeFix"/>.
        /// </summary>
        public bool ModeStatic
        {
            // ModeStatic has no storage of its own. It is another name for ModeFix, so setting
            // either changes both.
            get { return ModeFix; }
            set { ModeFix = value; }
        }

        /// <summary>
        /// The display sends its text to broadcast clients.
        /// </summary>
        public bool ModeBroadcast { get; set; }

        /// <summary>
        /// The display receives the text of a broadcast display.
        /// </summary>
        public bool ModeBroadcastRcv { get; set; }

        /// <summary>
        /// The display shows plain text.
        /// </summary>
        public bool ModeText { get; set; }

        /// <summary>
        /// The communication port is a TCP port.
        /// </summary>
        public bool ModeTcp { get; set; }

        /// <summary>
        /// The communication port is a COM port.
        /// </summary>
        public bool ModeCom { get; set; }

        /// <summary>
        /// The the communication port is a Modem or GsmPort
        /// </summary>
        public bool ModeModem { get; set; }

        /// <summary>
        /// The modem port name
        /// </summary>
        public string ModemPort { get; set; }

        /// <summary>
        /// The modem call number
        /// </summary>
        public string CallNumber { get; set; }


        /// <summary>
        /// Falls die Displaydimension einstellbar ist, TRUE.
        /// </summary>
        public bool DispDimensionEnabled { get; set; }

        /// <summary>
        /// Der Anzeigemodus ist auswählbar
        /// </summary>
        public bool ColorEnabled { get; set; }

        /// <summary>
        /// Der Datentyp ist auswählbar
        /// </summary>
        public bool DataTypeEnabled { get; set; }

        /// <summary>
        /// TRUE wenn die Comunikation der Textübertragung möglich ist
        /// </summary>
        public bool ModeTextEnabled { get; set; }

        /// <summary>
        /// TRUE wenn die Comunikation über TCP möglich ist
        /// </summary>
        public bool ModeTcpEnabled { get; set; }

        /// <summary>
        /// TRUE wenn die Comunikation über COM-Port möglich ist
        /// </summary>
        public bool ModeComEnabled { get; set; }

        /// <summary>
        /// TRUE wenn die Comunikation über Modem möglich ist
        /// </summary>
        public bool ModeModemEnabled { get; set; }

    }
}
