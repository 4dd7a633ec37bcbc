using DispManager.Components.Storage;

namespace DispManager.Communication
{
    /// <summary>
    /// Creates an instance of a modem ComChannel. Like a serial channel, a modem on the same port
    /// with the same settings is shared; other settings, or a serial channel on that port, make the
    /// port busy.
    /// </summary>
    internal class ModemComChannelCreator : SerialComChannelCreator
    {
        public ModemComChannelCreator(ModemComInfo comInfo)
            : base(comInfo)
        {
        }

        /// <summary>
        /// Returns a new ModemCom set up from ComInfo.
        /// </summary>
        public override IComChannel GetComChannel()
        {
            this._comChannelFactory.ModemParameter = (ModemComInfo)this.ComInfo;
            return this._comChannelFactory.GetComChannel(ComChannelType.Modem);
        }

        protected override bool IsEqual(IComChannel comChannel)
        {
            ModemComInfo comInfo = ToModemComInfo(comChannel);
            return comInfo != null && comInfo.Equals((ModemComInfo)this.ComInfo);
        }

        /// <summary>
        /// Converts a ModemCom into a ModemComInfo; null for other channels.
        /// </summary>
        public static ModemComInfo ToModemComInfo(IComChannel comChannel)
        {
            ModemCom modemCom = comChannel as ModemCom;
            if (modemCom == null)
            {
                return null;
            }
            return new ModemComInfo()
            {
                Port = modemCom.PortName,
                BaudRate = modemCom.BaudRate,
                DataBits = modemCom.DataBits,
                Handshake = modemCom.Handshake,
                Parity = modemCom.Parity,
                StopBits = modemCom.StopBits,
                CallNumber = modemCom.CallNumber,
                ModemInitExt = modemCom.ModemInitExt,
                ConnectTimeout = modemCom.ConnectTimeout,
                ModemResponseTimeout = modemCom.ModemResponseTimeout
            };
        }
    }
}
