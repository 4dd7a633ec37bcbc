/*
 * Builds the per-channel counter read and parses its reply into the module's counter table.
 * FormatArguments must run before ParseResponse for the same request, because the channel it
 * accepts is remembered for storing the reply.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal class ReadInputCounterCmd : DconCmd
    {
        public ReadInputCounterCmd()
                : base("#", "", 1)
        {
        }

        /// <summary>
        /// Accepts one decimal channel from 0 to 15 and renders it as a single hex digit, so "12"
        /// becomes "C". A negative or non-numeric argument fails byte parsing and returns false.
        /// </summary>
        protected override bool FormatArguments(string[] arg)
        {
            byte channel=0;
            if (arg.Length != 1)
            {
                return false;
            }
            if (!Byte.TryParse(arg[0], out channel))
            {
                return false;
            }
            if (channel < 0 || channel > 15)
            {
                return false;
            }
            FormatedArguments = string.Format("{0:X1}", channel);
            _currentIndex = channel;
            return true;
        }

        /// <summary>
        /// A valid reply is exactly 9 characters. Characters 1-2 are the hex address, which must
        /// match the module, and characters 3-7 are a five-digit decimal count, so "00123" stores
        /// 123. A count above 65535 makes SetCounterReaded throw, which is caught and returns
        /// false.
        /// </summary>
        public override bool ParseResponse(string response, IcpConModule module)
        {
            base.ParseResponse(response, module);

            if (response.Length < 4)
            {
                return false;
            }
            
            if (response[0] == DconCmd.DelimiterInvalidCmd)
            {
                return false;
            }
            
            if (response[0] == DconCmd.DelimiterValidCmd)
            {
                if (response.Length != 9)
                {
                    return false;
                }

                try
                {
                    int adr = Convert.ToInt32(response.Substring(1, 2), 16);
                    if (adr != module.Adr)
                    {
                        return false;
                    }
                    int value = Convert.ToInt32(response.Substring(3, 5));
                    module.SetCounterReaded(_currentIndex, value);
                    return true;

                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
        int _currentIndex;
    }
}
