/*
 * Sends an "@"-prefixed output command whose single argument must consist of hex digits and is
 * passed through unchanged. The reply check uses this class's own three delimiters, and only a
 * reply of at least two characters starting with '>' counts as success.
 */
using System;

namespace DispManager.Communication.IcpCon {
    internal class SetOutputCmd : DconCmd {
        private static readonly char MyDelimiterValidCmd = '>';
        private static readonly char MyDelimiterInvalidCmd = '?';
        private static readonly char MyDelimiterIgnoreCmd = '!';
        public SetOutputCmd () : base("@", "", 1) {
        }

        #region CmdModule implementation

        protected override bool FormatArguments(String[] arg) {
            if (arg.Length != 1) {
                return false;
            }

            try {
              // Each character is converted on its own, so "0F" passes and "0G" fails; an empty
              // argument passes because the loop never runs.
              for(int i = 0; i < arg[0].Length; i++) {
                System.Convert.ToByte(arg[0].Substring(i, 1), 16);
              }
            } catch (Exception) {
              return false;
            }

            FormatedArguments = arg[0];

            return true;
        }

        public override bool ParseResponse(String response, IcpConModule module) {
            base.ParseResponse (response, module);

            if (response.Length < 2) {
                return false;
            }

            if (response[0] == MyDelimiterInvalidCmd) {
                return false;
            }

            // Replies starting with '?' or '!', and any other first character apart from '>', all
            // return false.
            if (response[0] == MyDelimiterIgnoreCmd) {
                return false;
            }

            if (response[0] == MyDelimiterValidCmd) {
                return true;
            }

            return false;
        }
        #endregion
    }
}
