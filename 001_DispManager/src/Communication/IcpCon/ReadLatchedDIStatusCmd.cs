/*
 * Builds a command from "$" and "L" with one argument, and parses the reply into two bytes of
 * latched input data for the module. FormatArguments keeps the argument (0 or 1) and ParseResponse
 * passes it on as the latch flag, so FormatArguments must run first.
 */
using System;

namespace DispManager.Communication.IcpCon {
    internal class ReadLatchedDIStatusCmd : DconCmd {
        public ReadLatchedDIStatusCmd () : base("$", "L", 1) {
        }

        #region CmdModule implementation

        protected override bool FormatArguments(String[] arg) {
            if (arg.Length != 1) {
                return false;
            }

            byte reset;

            if (!byte.TryParse(arg[0], out reset)) {
                return false;
            }

            // Only 0 and 1 are accepted; "2" returns false here, and text that is not a byte
            // already failed TryParse.
            if (reset < 0 || reset > 1) {
                return false;
            }

            FormatedArguments = String.Format("{0}", reset);
            _currentLatchStatus = reset;

            return true;
        }

        public override bool ParseResponse (string response, IcpConModule module) {
            base.ParseResponse (response, module);

            if (response.Length < 4) {
                return false;
            }

            if (response[0] == DelimiterInvalidCmd) {
                return false;
            }

            if (response[0] == DelimiterValidCmd) {
                // A valid reply must be exactly 8 characters: the delimiter, then four hex digits
                // read as two bytes; the last three characters are not read here.
                if (response.Length != 8) {
                    return false;
                }

                byte[] latchedData = new byte[2];

                try {
                    // Hex digits "0F00" at positions 1 to 4 give bytes 0x0F and 0x00; a non-hex
                    // character makes ToByte throw, which the catch turns into false.
                    latchedData[0] = System.Convert.ToByte(response.Substring(1, 2), 16);
                    latchedData[1] = System.Convert.ToByte(response.Substring(3, 2), 16);

                    // A stored argument of 1 passes true, and 0 passes false.
                    bool latchStatus = (_currentLatchStatus != 0);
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

        private byte _currentLatchStatus;
    }
}
