using System;

namespace XC4.CmdInterface
{
    /// <summary>
    /// Fixed command names, argument counts and protocol strings for the XC command line.
    /// </summary>
    static class XC4CpuCmdList
    {
        /// <summary>
        /// Control characters as one-character strings, for comparison against received text.
        /// </summary>
        private static readonly string NACK = new string(new char[] { '\u0015' });	// not acknowledged command
        private static readonly string ACK = new string(new char[] { '\u0006' }); // acknowledged command
        /// <summary>
        /// With echo off, a line ends with this single character instead of CRLF.
        /// </summary>
        public static readonly string RxEchoOffEot = new string(new char[] { '\u0004' }); // end of transmission for textline in ECHO mode off

        private const string SET_MODE = "on";
        private const string RESET_MODE = "off";

        public const string Prompt = "?:";		// prompt of command line
        /// <summary>
        /// With echo on, the echoed line ends with CRLF.
        /// </summary>
        public const string RxEchoOnEot = "\r\n";	    // end of transmission for textline in ECHO mode on
        public const string TxEot = "\r\n";	// end of transmission for textline

        // Object structures of commands
        public static XC4Command cmdAdmin = new XC4Command("Admin", 1);
        public static XC4Command cmdVersion = new XC4Command("Version", 0);
        public static XC4Command cmdExit = new XC4Command("Exit", 0);
        public static XC4Command cmdMonitor = new XC4Command("*****", 0);
        public static XC4Command cmdSet = new XC4Command("Set", 2);
        public static XC4Command cmdGet = new XC4Command("Get", 1);
        public static XC4Command cmdSave = new XC4Command("Save", 1);
        public static XC4Command cmdTerminate = new XC4Command("Terminate", 0);
        public static XC4Command cmdS0 = new XC4Command("S0", 3);
        public static XC4Command cmdEcho = new XC4Command("Echo", 1);
        public static XC4Command cmdSys = new XC4Command("Sys", 1);
        public static XC4Command cmdPrefix = new XC4Command("Prefix", 1);
        public static XC4Command cmdShow = new XC4Command("Show", 2);
        public static XC4Command cmdTime = new XC4Command("Time", 1);
        public static XC4Command cmdDate = new XC4Command("Date", 1);

        // to enable administrator rights
        public const string AdminEnter = "<ADMIN_PASSWORD>";
        // to disable administrator rights
        public const string AdminLeave = "off";

        // to put XC in save mode
        public const string SaveEnter = "on";
        // to disable save mode
        public const string SaveLeave = "off";

        // to set echo mode on
        public const string EchoOn = "on";
        // to set echo mode off
        public const string EchoOff = "off";

        /// <summary>
        /// Formats a time in a way that XC will accept.
        /// </summary>
        /// <param name="time">Time to format</param>
        /// <returns>Formated string</returns>
        public static string FormatTime(DateTime time)
        {
            // This is a 24-hour time, for example 14:05:09.
            return time.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Formats a date in a way that XC will accept.
        /// </summary>
        /// <param name="date">Date to format</param>
        /// <returns>Formated string</returns>
        public static string FormatDate(DateTime date)
        {
            // Day comes first with dots, for example 03.11.2024 for 3 November.
            return date.ToString("dd.MM.yyyy");
        }


        /// <summary>
        /// Returns SHOW OUT command
        /// </summary>
        /// <param name="index">Index number of output</param>
        /// <returns><see cref="XC4Command"/></returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="index"/> is less than 0.</exception>   
        public static XC4Command GetShowOut(int index)
        {
            // An index of 0 is allowed.
            if (index < 0) throw new ArgumentOutOfRangeException("index msut be >=0");

            // A new instance is returned each time, so the shared cmdShow is never changed. For
            // example, index 2 gives Show Out 2.
            return new XC4Command(cmdShow.Name, 2)
            {
                Args = new string[] { "Out", index.ToString() }
            };
        }
        /// <summary>
        /// Returns TIME command
        /// </summary>
        public static XC4Command GetReadTime()
        {
            // Zero arguments makes this a read, unlike the one-argument form in cmdTime.
            XC4Command cmd = new XC4Command(cmdTime.Name,0);
            return cmd;
        }
        /// <summary>
        /// Returns DATE command
        /// </summary>
        public static XC4Command GetReadDate()
        {
            // Zero arguments makes this a read, unlike the one-argument form in cmdDate.
            XC4Command cmd = new XC4Command(cmdDate.Name, 0);
            return cmd;
        }

    }
}
