/*
 * Reads latched input status with no argument and parses an 8-character reply the same way as
 * ReadLatchedDIStatusCmd, taking two bytes from the four hex digits after the delimiter. It
 * differs only in the command text and in always handing the module a latch flag of true.
 */
using System;

namespace DispManager.Communication.IcpCon {
    internal class ReadLatchedDIStatusExCmd : DconCmd {
        public ReadLatchedDIStatusExCmd () : base("$", "l1", 0) {
        }

        #region CmdModule implementation

        public override bool ParseResponse (string response, IcpConModule module) {
            base.ParseResponse (response, module);

            // A reply shorter than 4 characters fails before the delimiter is checked; a valid
            // delimiter then requires exactly 8 characters.
            if (response.Length < 4) {
                return false;
            }

            if (response[0] == DelimiterInvalidCmd) {
                return false;
            }

            if (response[0] == DelimiterValidCmd) {
                if (response.Length != 8) {
                    return false;
                }

                byte[] latchedData = new byte[2];

                try {
                    latchedData[0] = System.Convert.ToByte(response.Substring(1, 2), 16);
                    latchedData[1] = System.Convert.ToByte(response.Substring(3, 2), 16);

                    bool latchStatus = true;
                    module.SetLatchedDataReaded(latchedData, latchStatus);

                    return true;
                } catch (Exception) {
                    return false;
                }
            } else {
                return false;
            }
        }
        #endregion
    }
}
