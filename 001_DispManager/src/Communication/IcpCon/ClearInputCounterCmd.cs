using System;

namespace DispManager.Communication.IcpCon
{
    /// <summary>
    /// Clears one input counter ("$AACN"); the channel is sent as one hex digit, so 0 to 15. The
    /// module acknowledges with "!AA".
    /// </summary>
    internal class ClearInputCounterCmd : DconCmd
    {
        public ClearInputCounterCmd()
                : base("$", "C", 1)
        {
        }

        protected override bool FormatArguments(string[] arg)
        {
            byte channel;
            if (arg.Length != 1 || !Byte.TryParse(arg[0], out channel) || channel > 15)
            {
                return false;
            }
            FormatedArguments = String.Format("{0:X1}", channel);
            return true;
        }
    }
}
