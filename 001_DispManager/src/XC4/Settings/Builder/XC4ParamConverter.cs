using System;
using XC4.CmdInterface;

namespace XC4.Settings.Builder
{
    public static class XC4ParamConverter
    {
        /// <summary>
        /// Turns one line "name value" of a Read All reply (or "name=value") into a parameter:
        /// the name ends at the first white space or '=', the rest is the trimmed value.
        /// </summary>
        public static XC4Parameter StringToXC4Param(string line)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            line = line.Trim();
            int end = line.IndexOfAny(new[] { ' ', '\t', '=' });
            if (end < 0)
                return new XC4Parameter(line, "");
            return new XC4Parameter(line.Substring(0, end), line.Substring(end + 1).Trim(' ', '\t', '='));
        }
    }
}
