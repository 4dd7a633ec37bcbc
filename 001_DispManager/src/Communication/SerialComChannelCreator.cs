using System;
using System.Collections.Generic;
using DispManager.Components.Storage;

namespace DispManager.Communication
{
    /// <summary>
    /// Creates an instance of a serial ComChannel
    /// </summary>
    internal class SerialComChannelCreator : IComChannelCreator
    {
        protected ComChannelFactory _comChannelFactory = new ComChannelFactory();

        private SerialComInfo _comInfo;

        /// <summary>
        /// Gets or sets the SerialComInfo
        /// throws ArgumentNullException when value is null
        /// </summary>
        public SerialComInfo ComInfo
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

        public SerialComChannelCreator(SerialComInfo comInfo)
        {
            this.ComInfo = comInfo;
        }

        /// <summary>
        /// A serial channel on the same port with the same settings is shared; one with other
        /// settings, or a modem on that port, makes the port busy.
        /// </summary>
        public ComChannelExist IsComChannelExistentEx(List<IComChannel> comChannels, out IComChannel comChannel)
        {
            if (comChannels == null)
            {
                throw new ArgumentNullException("comChannels");
            }
            comChannel = null;
            foreach (var comChannelItem in comChannels)
            {
                if (GetPortName(comChannelItem) != this.ComInfo.Port)
                {
                    continue;
                }
                if (IsEqual(comChannelItem))
                {
                    comChannel = comChannelItem;
                    return ComChannelExist.EqualComChannel;
                }
                return ComChannelExist.ComChannelBusy;
            }
            return ComChannelExist.NewComChannel;
        }

        /// <summary>
        /// Returns a new SerialCom set up from ComInfo.
        /// </summary>
        public virtual IComChannel GetComChannel()
        {
            this._comChannelFactory.SerialParameter = this.ComInfo;
            return this._comChannelFactory.GetComChannel(ComChannelType.Serial);
        }

        /// <summary>
        /// True if the channel is of this creator's kind and has the settings of ComInfo.
        /// </summary>
        protected virtual bool IsEqual(IComChannel comChannel)
        {
            SerialComInfo comInfo = ToSerialComInfo(comChannel);
            return comInfo != null && comInfo.Equals(this.ComInfo);
        }

        /// <summary>
        /// Returns the port of a SerialCom or ModemCom, null for other channels.
        /// </summary>
        public static string GetPortName(IComChannel comChannel)
        {
            if (comChannel is SerialCom)
            {
                return ((SerialCom)comChannel).PortName;
            }
            if (comChannel is ModemCom)
            {
                return ((ModemCom)comChannel).PortName;
            }
            return null;
        }

        /// <summary>
        /// Converts a SerialCom into a SerialComInfo; null for other channels.
        /// </summary>
        public static SerialComInfo ToSerialComInfo(IComChannel comChannel)
        {
            SerialCom serialCom = comChannel as SerialCom;
            if (serialCom == null)
            {
                return null;
            }
            return new SerialComInfo()
            {
                Port = serialCom.PortName,
                BaudRate = serialCom.BaudRate,
                DataBits = serialCom.DataBits,
                Handshake = serialCom.Handshake,
                Parity = serialCom.Parity,
                StopBits = serialCom.StopBits
            };
        }
    }
}
