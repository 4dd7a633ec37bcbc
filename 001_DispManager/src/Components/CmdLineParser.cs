using System;

namespace DispManager.Components
{
    static class CmdLineParser
    {
        #region public methods
        public static string GetOpenFile()
        {
            string[] commandLine = Environment.GetCommandLineArgs();
            // The cached openFile is left unchanged when only the program path is present.
            if (commandLine.Length <= 1)
            {
                return "";
            }

            string filename = "";
            foreach (string item in commandLine)
            {
                if (item.StartsWith(OPEN_SWITCH))
                {
                    filename = item.Substring(OPEN_SWITCH.Length, item.Length - OPEN_SWITCH.Length);
                    filename = filename.Trim();
                    break;
                }
            }

            openFile = filename;
            return filename;
        }

        public static string GetOpenFileExtension()
        {
            // openFile must be set,with GetOpenFile prior to this call
            string extension = System.IO.Path.GetExtension(openFile);
            extension = extension.Trim(new char[] { '.' });
            return extension;
        }
        #endregion
        #region members
        const string OPEN_SWITCH = "/o";
        static string openFile = "";
        #endregion
    }
}
