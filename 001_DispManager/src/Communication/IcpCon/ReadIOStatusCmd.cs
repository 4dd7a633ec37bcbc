/*
 * Parses the reply to the I/O status read. A reply starting with the valid delimiter must be
 * exactly 8 characters; characters 1-2 and 3-4 are hex bytes passed to the module's SetDataReaded
 * as data[0] and data[1], so "A5" and "0F" give {0xA5, 0x0F}. Bad hex, and any exception from the
 * module, yield false.
 */
using System;

namespace DispManager.Communication.IcpCon
{
    internal class ReadIOStatusCmd : DconCmd
    {
        public ReadIOStatusCmd()
                : base("$", "6", 0)
        {
        }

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
                if (response.Length != 8)
                {
                    return false;
                }

                byte[] responseData = new byte[2];
                bool result;
                try
                {
                    responseData[0] = Convert.ToByte(response.Substring(1, 2),16);
                    responseData[1] = Convert.ToByte(response.Substring(3, 2),16);
                    module.SetDataReaded(responseData);
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }

                return result;
            }
            return false;
        }
    }
}
