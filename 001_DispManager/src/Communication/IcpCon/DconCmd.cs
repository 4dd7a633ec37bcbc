using System;

namespace DispManager.Communication.IcpCon
{
    /// <summary>
    /// One DCON command: delimiter, module address as two hex digits, command text and arguments,
    /// ended by a carriage return. Replies end with the same character.
    /// </summary>
    internal abstract class DconCmd
    {
        public static readonly char DelimiterValidCmd = '!';
        public static readonly char DelimiterInvalidCmd = '?';

        protected DconCmd(string delimiter, string cmd, int argCount)
        {
            if (delimiter == null)
            {
                throw new ArgumentNullException("delimiter");
            }
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }
            _delimiter = delimiter;
            _cmd = cmd;
            _argCount = argCount;
            ResponseEot = '\r';
            FormatedArguments = "";
        }

        public char ResponseEot { get; private set; }

        /// <summary>
        /// Arguments of the next command; they are checked and formatted by FormatArguments.
        /// </summary>
        public string[] Arguments
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Arguments");
                }
                if (!FormatArguments(value))
                {
                    throw new ArgumentException("Invalid DCON arguments", "Arguments");
                }
            }
        }

        protected string FormatedArguments { get; set; }

        protected virtual bool FormatArguments(string[] arg)
        {
            if (arg.Length != _argCount)
            {
                return false;
            }
            FormatedArguments = String.Concat(arg);
            return true;
        }

        /// <summary>
        /// Command text for the module at adr, e.g. "$01L1\r".
        /// </summary>
        public string Format(int adr)
        {
            return String.Format("{0}{1:X2}{2}{3}{4}", _delimiter, adr, _cmd, FormatedArguments, ResponseEot);
        }

        /// <summary>
        /// True for the plain acknowledge "!AA\r" of the module; commands with data override this.
        /// </summary>
        public virtual bool ParseResponse(string response, IcpConModule module)
        {
            if (response.Length != 4 || response[0] != DelimiterValidCmd)
            {
                return false;
            }
            int adr;
            return Int32.TryParse(response.Substring(1, 2), System.Globalization.NumberStyles.HexNumber, null, out adr)
                && adr == module.Adr;
        }

        private readonly string _delimiter;
        private readonly string _cmd;
        private readonly int _argCount;
    }
}
