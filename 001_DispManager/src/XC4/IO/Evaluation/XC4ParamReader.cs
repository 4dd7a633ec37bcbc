using System;
using System.Windows;

namespace XC4.IO.Evaluation
{
    public class XC4ParamReader
    {
        #region public static methods
        /// <summary>
        /// Parses the Read All result of the specified parameter
        /// </summary>
        /// <param name="readParam">The Read All <c>XC4ReadParam</c></param>
        /// <returns>all parameters within the reponse, empty list if the the parameter was not a ReadAll response</returns>
        public static XC4.CmdInterface.XC4ReadParam[] ParseReadAllResult(XC4.CmdInterface.XC4ReadParam readParam)
        {
            if (readParam == null)
            {
                throw new ArgumentNullException("param");
            }
            if (readParam.Name != readParam.ReadCmd)
            {
                // no read all response
                return new XC4.CmdInterface.XC4ReadParam[0];
            }

            // strip beginning and ending value delimiters
            readParam.Value = readParam.Value.Trim(VALUE_DELIMITER.ToCharArray());
            string[] strParams = readParam.Value.Split(VALUE_DELIMITER.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            XC4.CmdInterface.XC4ReadParam[] valueList = new XC4.CmdInterface.XC4ReadParam[strParams.Length];
            for (int i = 0; i < strParams.Length; i++)
            {
                string s = strParams[i].TrimStart(NAMESPACE_DELIMITER.ToCharArray());
                XC4.CmdInterface.XC4Parameter p = XC4.Settings.Builder.XC4ParamConverter.StringToXC4Param(s);
                // Every resulting entry keeps the original read command, so the caller can tell
                // which request produced it.
                valueList[i] = new XC4.CmdInterface.XC4ReadParam(readParam.ReadCmd, p.Name, p.Value);
            }
            return valueList;
        }
        #endregion

        #region private data members
        private const string VALUE_DELIMITER = "\r\n";
        private const string NAMESPACE_DELIMITER = ".";
        private XC4.CmdInterface.XC4ReadParam _param;
        private string[] _readCmds;
        #endregion    

        #region public properties
        /// <summary>
        /// Gets the XC4 parameter named Param of the last cmd. Null if the last cmd was invalid.
        /// </summary>
        public XC4.CmdInterface.XC4ReadParam Param
        {
            get { return _param; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="XC4ParamReader"/> class.
        /// </summary>
        /// <param name="readCmds">The read CMD-code, e.g. RCP</param>
        public XC4ParamReader(string[] readCmds)
        {
            if (readCmds == null)
            {
                throw new ArgumentNullException("readCmds");
            }
            if (readCmds.Length < 1)
            {
                // At least one read command is required, otherwise Parse could never match
                // anything.
                throw new ArgumentOutOfRangeException("readCmds.Count");
            }
            _readCmds = readCmds;
        }
        #endregion
        #region Methods
        #region public methods

        /// <summary>
        /// Parses the specified command for the first read command and the parameter. 
        /// If no parameter follows the read command, the parameter is no named param but the 
        /// read command itself.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="response">The response to the command.</param>
        /// <returns>false if the cmd started not with one of the read commands, true otherwise</returns>
        public bool Parse(string cmd, string response)
        {
            // Param is cleared first, so after a failed parse it is null rather than holding stale
            // data.
            _param = null;
            // Ungültige Eingabedaten
            if ((cmd == null) || (response == null))
            {
                return false;
            }
            // Parse Befehl
            int index = -1;
            string readCmd = "";
            // The first read command in array order that is a prefix of cmd wins, so a longer
            // command that shares a prefix with an earlier one must be listed before it.
            foreach (string c in _readCmds)
            {
                // IndexOf with a string argument is culture-sensitive here.
                index = cmd.IndexOf(c, 0);
                if (index == 0)
                {
                    readCmd = c;
                    break;
                }
            }
            if (index != 0)
            {
                return false;
            }

            // string after read command
            string paramString = cmd.Substring(index + readCmd.Length);
            // strip whitespace and the leading namespace delimiter
            paramString = paramString.Trim();
            paramString = paramString.TrimStart(NAMESPACE_DELIMITER.ToCharArray());
            // if no read all cmd was received, insert the readCmd as param name
            if (paramString == string.Empty)
            {
                // A bare read command with nothing after it, such as "RCP", becomes a parameter
                // named after the command itself. ParseReadAllResult uses this to recognise a Read
                // All reply.
                paramString = readCmd;
            }            
            // strip beginning and ending value delimiters
            response = response.Trim(VALUE_DELIMITER.ToCharArray());
            _param = new XC4.CmdInterface.XC4ReadParam(readCmd, paramString, response);
            return true;
        }

        #endregion
        #endregion
    }
}
