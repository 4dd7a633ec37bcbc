/*
 * Holds the server address, display address and display identity needed to configure a
 * display-data service connection, and copies them onto a connection in Init. Subclasses set the
 * name extension and size limit in their constructors, callers set the four public properties, and
 * Init then builds the client name and ClientDispInfo. One instance can initialise any number of
 * connections, and each gets identical settings.
 */
using System;
using DispManager.Properties;
using DispManager.Components.Storage;
using DispDataService.DataContract;

namespace DispManager.Communication.WcfGeneralDispDataClient
{
    /// <summary>
    /// Initializes a IDispDataServiceConnection Object
    /// </summary>
    public abstract class DispDataServiceConnectionInit
    {
        #region fields
        /// <summary>
        /// All four fields start null. The setters refuse null, but Init still checks them because
        /// a value may never have been set.
        /// </summary>
        private TcpComInfo _dispComInfo;
        private TcpComInfo _serverComInfo;
        private String _dispName;
        private String _dispType;
        #endregion

        #region Properties
        public TcpComInfo DispComInfo
        {
            get { return this._dispComInfo; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DispComInfo");
                }
                this._dispComInfo = value;
            }
        }

        public TcpComInfo ServerComInfo
        {
            get { return this._serverComInfo; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ServerComInfo");
                }
                this._serverComInfo = value;
            }
        }

        public String DispName
        {
            get { return _dispName; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DispName");
                }
                this._dispName = value;
            }
        }

        public String DispType
        {
            get { return _dispType; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DispType");
                }

                this._dispType = value;
            }
        }

        /// <summary>
        /// Base name extension of the proxy created by the
        /// Init method.
        /// Implements part of the ClientName
        /// DispName-DispType-ClientNameExtension-MachineName
        /// </summary>
        public String ClientNameExtension
        {
            get { return this._clientNameExtension; }
            // The setter is protected, so only subclasses choose the extension; the default, an
            // empty string, drops that part from the client name.
            protected set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ClientNameExtension");
                }
                this._clientNameExtension = value;
            }
        }
        String _clientNameExtension = "";

        /// <summary>
        /// Max package size in bytes.
        /// Must be greater or equal to 64KB.
        /// </summary>
        public long MaxReceivedMessageSize
        {
            get { return _maxReceivedMessageSize; }
            // Unlike DispDataClientCom's setter, this one stores any value; a value below 65536
            // fails only later, when Init assigns it to a DispDataClientCom.
            protected set
            {
                _maxReceivedMessageSize = value;
            }
        }
        long _maxReceivedMessageSize = 64 * 1024; 
        #endregion

        #region Methods
        /// <summary>
        /// Initializes the DispData proxy object (IDispDataServiceConnection object)
        /// </summary>
        /// <param name="connection"></param>
        public virtual void Init(IDispDataServiceConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // These checks make Init fail before it writes anything onto the connection.
            if (DispComInfo == null)
            {
                throw new ArgumentNullException("DispComInfo");
            }
            if (ServerComInfo == null)
            {
                throw new ArgumentNullException("ServerComInfo");
            }
            if (DispName == null)
            {
                throw new ArgumentNullException("DispName");
            }
            if (DispType == null)
            {
                throw new ArgumentNullException("DispType");
            }

            connection.ClientName = this.CreateClientName();
            connection.HostName = ServerComInfo.IpAdr;
            connection.Port = ServerComInfo.Port;
            // The setting is read as minutes, so a setting of 5 gives an inactivity timeout of
            // five minutes.
            connection.BindingInactivityTout = TimeSpan.FromMinutes(Settings.Default.wcfInactivityTimeout);
            // The display's own address and identity travel to the server in ClientDispInfo, while
            // HostName and Port point at the server itself.
            connection.ClientInfo = new ClientDispInfo()
            {
                DispName = DispName,
                DispType = DispType,
                IpAdr = DispComInfo.IpAdr,
                Port = DispComInfo.Port
            };

            // This is assigned last, so if the connection rejects the value, every other property
            // has already been set.
            connection.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
        }

        /// <summary>
        /// Creates the ClientName with structure
        /// DispName-DispType-ClientNameExtension-MachineName
        /// </summary>
        /// <returns></returns>
        protected String CreateClientName()
        {
            // Example: DispName "A", DispType "B" and extension "ComChannel" on machine "PC1" give
            // "A-B-ComChannel-PC1"; with an empty extension the result is "A-B-PC1".
            String clientName = (this.DispName + "-" +  this.DispType);
        
            if (this.ClientNameExtension != "")
            {
                clientName = (clientName + "-" + this.ClientNameExtension);
            }

            // Environment.MachineName throws InvalidOperationException when the name cannot be
            // read; the client name then lacks its last part.
            try
            {
                String machineName = System.Environment.MachineName;
                clientName = clientName + "-" + machineName;
            }
            catch (InvalidOperationException)
            {
            }

            return clientName;
        } 
        #endregion

    }
}
