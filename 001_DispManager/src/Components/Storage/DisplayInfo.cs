using System;
using System.Collections.Generic;
using DispManager.Commands;

namespace DispManager.Components.Storage
{
    /// <summary>
    /// Implements data for a display document.
    /// </summary>
    [Serializable]
    public class DisplayInfo
    {
        /// <summary>
        /// The display, font and TCP lists start empty and are filled only through the Add methods,
        /// which reject null entries.
        /// </summary>
        private List<SXDispInfo> _sxDisplays = new List<SXDispInfo>();
        private List<SDispInfo> _sDisplays = new List<SDispInfo>();
        private List<UserFontInfo> _userFonts = new List<UserFontInfo>();
		/// <summary>
		/// Left null until GetBroadcastDispIds first runs; the getter creates it, so callers always
		/// receive a list.
		/// </summary>
		private List<string> _broadcastDispIDs;
		private ModemComInfo _modemComInfo;
		private List<TcpComInfo> _tcpCom = new List<TcpComInfo>();
		/// <summary>
		/// Created lazily by TcpSubComInfo, which returns the live list so callers may add to it
		/// directly.
		/// </summary>
		private List<TcpComInfo> _tcpSubComInfo;

        /// <summary>
        /// The version must increment if the store method shall be updated.
        /// </summary>
        public const string VERSION = "1.00.001";

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string Version { get; private set; }

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        /// <value>
        /// The name of the document.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the full filename of the display document.
        /// </summary>
        /// <value>
        /// The full filename of the display document.
        /// </value>
        public string FullFileName { get; set; }
        /// <summary>
        /// Gets or sets the display document type.
        /// </summary>
        /// <value>
        /// The type of the display document.
        /// </value>
        public DisplayDocType DisplayDoc { get; set; }
        /// <summary>
        /// Gets the view information.
        /// </summary>
        /// <value>
        /// The view information.
        /// </value>
        public ViewInfo ViewInfo { get; private set; }

		/// <summary>
		/// Gets the display com port information.
		/// </summary>
		/// <value>
		/// The display com port information.
		/// </value>
		public ComInfo ComInfo { get; private set; }

		/// <summary>
		/// The serial com port information.
		/// </summary>
		/// <value>
		/// The serial com port information.
		/// </value>
		public SerialComInfo SerialComInfo { get; private set; }
		/// <summary>
		/// Gets the modem COM port information.
		/// </summary>
		/// <value>
		/// The modem COM port information.
		/// </value>
		public ModemComInfo ModemComInfo
		{
			get
			{
				// Created on first read, so callers never see null even if the stored value was
				// null.
				if (_modemComInfo == null)
					_modemComInfo = new ModemComInfo();
				return _modemComInfo;
			}
			private set
			{
				_modemComInfo = value;
			}
		}


        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayInfo" /> class.
        /// </summary>
        public DisplayInfo()
        {
            // Version records the format this object was created with; it is set only here, so it
            // always equals VERSION at construction.
            Version = VERSION;
            ViewInfo = new ViewInfo();
			ComInfo = new ComInfo();
			SerialComInfo = new SerialComInfo();
			ModemComInfo = new ModemComInfo();
        }

        /// <summary>
        /// Adds a Pelmeto Display to the DisplayInfo .
        /// </summary>
        /// <param name="sxDispInfo">The Pelmeto Display.</param>
        /// <exception cref="System.ArgumentNullException">sxDispInfo</exception>
		public void AddSXDispInfo(SXDispInfo sxDispInfo)
		{
			if (sxDispInfo == null)
				throw new ArgumentNullException("sxDispInfo");
			_sxDisplays.Add(sxDispInfo);
		}

        /// <summary>
        /// Returns all stored SX displays.
        /// </summary>
        /// <returns>SXDispInfo[] - The stored SX displays.</returns>
        public SXDispInfo[] GetSXDispInfo()
        {
            // Returns a copy, so changes to the array do not touch the stored list.
            return _sxDisplays.ToArray();
        }

        /// <summary>
        /// Adds a Pelmeto Display to the DisplayInfo.
        /// </summary>
        /// <param name="sDispInfo">The Pelmeto Display.</param>
        /// <exception cref="System.ArgumentNullException">sDispInfo</exception>
        public void AddSDispinfo(SDispInfo sDispInfo)
        {
            if (sDispInfo == null)
                throw new ArgumentNullException("sDispInfo");
            _sDisplays.Add(sDispInfo);
        }

        /// <summary>
        /// Returns all stored line displays.
        /// </summary>
        /// <returns></returns>
        public SDispInfo[] GetSDispInfo()
        {
            return _sDisplays.ToArray();
        }

        /// <summary>
        /// Adds the user font.
        /// </summary>
        /// <param name="userFontInfo">The user font information.</param>
        /// <exception cref="System.ArgumentNullException">userFontInfo</exception>
        public void AddUserFont(UserFontInfo userFontInfo)
        {
            if (userFontInfo == null)
                throw new ArgumentNullException("userFontInfo");
            _userFonts.Add(userFontInfo);
        }

        /// <summary>
        /// Gets the user fonts.
        /// </summary>
        /// <returns></returns>
        public UserFontInfo[] GetUserFonts()
        {
            return _userFonts.ToArray();
        }

		/// <summary>
		/// Adds a tcp connection description.
		/// </summary>
		/// <param name="tcpComInfo">The <see cref="TcpComInfo" />.</param>
		/// <exception cref="System.ArgumentNullException">tcpComInfo</exception>
		public void AddTcpComInfo(TcpComInfo tcpComInfo)
		{
			if (tcpComInfo == null)
				throw new ArgumentNullException("tcpComInfo");

			_tcpCom.Add(tcpComInfo);
		}

		/// <summary>
		/// Gets the tcp connection description.
		/// </summary>
		/// <returns>TcpComInfo</returns>
		public TcpComInfo[] GetTcpComInfo()
		{
			return _tcpCom.ToArray();
		}

		/// <summary>
		/// Gets the tcp sub com information.
		/// </summary>
		/// <value>
		/// The tcp sub com information.
		/// </value>
		public List<TcpComInfo> TcpSubComInfo
		{
			get
			{
				if (_tcpSubComInfo == null)
					_tcpSubComInfo = new List<TcpComInfo>();
				return _tcpSubComInfo;
			}
			set
			{
				_tcpSubComInfo = value;
			}
		}
        /// <summary>
        /// Gets the broadcast dispids.
        /// </summary>
        /// <returns></returns>
        public List<string> GetBroadcastDispIds()
        {
            // Returns the stored list itself, not a copy; Clear and AddRange on the result change
            // this document's data.
            if (_broadcastDispIDs == null)
                _broadcastDispIDs = new List<string>();
            return _broadcastDispIDs;
        }
    }
}
