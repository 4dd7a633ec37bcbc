using System;
using System.Collections.Generic;
using DispManager.Components.Storage;

namespace DispManager.Communication
{
    /// <summary>
    /// Creates an instance of a TCP-ComChannel
    /// </summary>
    internal class TcpComChannelCreator : IComChannelCreator
    {
        #region private properies

        /// <summary>
        /// _comChannelFactory stores the instance of ComChannelFactory
        /// </summary>
        private ComChannelFactory _comChannelFactory;

        /// <summary>
        /// _comInfoStores the ComInfo
        /// </summary>
        private TcpComInfo _comInfo;
        #endregion

        /// <summary>
        /// Gets or sets the TcpComInfo
        /// throws ArgumentNullException when value is null
        /// </summary>
        public TcpComInfo ComInfo
        {
            get { return _comInfo; }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ComInfo");
                }
                this._comInfo = value; 
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the TcpComChannelCreator class
        /// </summary>
        /// <param name="comInfo">The definition information of the TcpCom channel</param>
        public TcpComChannelCreator(TcpComInfo comInfo)
        {
            this.ComInfo = comInfo;
            _comChannelFactory = new ComChannelFactory();
        }

        /// <summary>
        /// Overrides IComChannelCreator IsComChannelExistentEx
        /// </summary>
        /// <param name="comChannels">List of existing communication channels.</param>
        /// <param name="comChannel">An existing or new IComChannel depending on the returned Enum</param>
        /// <returns>An indication if an IComChannel already exist or a new one has to created</returns>
        public ComChannelExist IsComChannelExistentEx(List<IComChannel> comChannels, out IComChannel comChannel)
        {
            if (comChannels == null)
            {
                throw new ArgumentNullException("comChannels");
            }
            comChannel = null;

            // Only channels that are TcpCom are compared. Other channel types convert to null and
            // are skipped.
            foreach (var comChannelItem in comChannels)
            {
                TcpComInfo _comInfo = ToTcpComInfo(comChannelItem);
                if (_comInfo != null)
                {
                    // Returns the first channel whose host and port equal ComInfo, so an existing
                    // connection is reused instead of opening another.
                    if (_comInfo.Equals(this.ComInfo) == true)
                    {
                        comChannel = comChannelItem;
                        return ComChannelExist.EqualComChannel;
                    }
                }
            }
            // No match tells the caller to create a channel through GetComChannel.
            return ComChannelExist.NewComChannel;
        }

        /// <summary>
        /// Overrides IConChannelCreator GetComChannel
        /// </summary>
        /// <returns>An instance of TcpCom</returns>
        public IComChannel GetComChannel()
        {
            // The factory's TcpParameter is set on every call, so a ComInfo changed after
            // construction is used.
            this._comChannelFactory.TcpParameter = this.ComInfo;
            IComChannel _comChannel = this._comChannelFactory.GetComChannel(ComChannelType.Tcp);
            return _comChannel;
        }
        
        /// <summary>
        /// Converts an instance of IComChannel into a TcpComInfo-obect
        /// </summary>
        /// <param name="comChannel">An instance of IComChannel</param>
        /// <returns>An instance of TcpComInfo</returns>
        public static TcpComInfo ToTcpComInfo(IComChannel comChannel)
        {
            if (comChannel == null)
            {
                return null;
            }
            TcpCom _tcpCom = comChannel as TcpCom;
            if (_tcpCom == null)
            {
                return null;
            }
            // Only the host name and port are copied, so equality here depends on those two values
            // alone.
            TcpComInfo _tcpComInfo = new TcpComInfo()
            {
                IpAdr = _tcpCom.HostName,
                Port = _tcpCom.Port
            };
            return _tcpComInfo;
        }
    }
}
