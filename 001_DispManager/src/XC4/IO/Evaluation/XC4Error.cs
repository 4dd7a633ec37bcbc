using System;

namespace XC4.IO.Evaluation
{
    // ---------------------------- class XC4Error ------------------------------------
	public class XC4Error
	{

        /// <summary>
        /// The XC4 Command, that causes the error message.
        /// </summary>
        public string Cmd { get; private set; }


        /// <summary>
        /// Error Message that comes with Cmd
        /// </summary>
        public string ErrMsg { get; private set; }

        public XC4Error(string cmd, string errMsg)
        {
            // Both values are required. Only null is rejected, and empty strings are accepted.
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }
            if (errMsg == null)
            {
                throw new ArgumentNullException("errMsg");
            }
            // The setters are private, so the command and message pair cannot change after
            // construction.
            Cmd = cmd;
            ErrMsg = errMsg;
        }
	}

}
