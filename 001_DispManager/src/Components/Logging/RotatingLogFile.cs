using System;
using System.IO;
using System.Text;

namespace DispManager.Components.Logging
{
    /// <summary>
    /// This class is a specialization of the LogFile for rotating Logging
    /// </summary>
    public class RotatingLogFile : LogFile
    {
        private long _maxSize;
        private int _fileCount;
        public string _fileName;

        /// <summary>
        /// Defaults give a 10 KB limit (10 * 1024 = 10240 bytes), two rotated files and the base
        /// name "RotLog".
        /// </summary>
        public RotatingLogFile()
        {
            MaxSize = 10* 1024;
            FileCount = 2;
            FileName = "RotLog";
        }

        /// <summary>
        /// Maximum size of Logfile in Bytes, 
        /// when this size is reached, a new file is created with 
        /// subsequent name. The old files are renamed with higher subsequent
        /// numbers. 
        /// </summary>
        public long MaxSize
        {
            get {return _maxSize; }
            set
            {
                // Size, count and name shape the file names already in use, so they can only
                // change before the logging thread starts.
                if(LogThreadRunning)
                {
                    throw new InvalidOperationException("Logging allready running");
                }
                if(value < 1)
                {
                    throw new ArgumentOutOfRangeException("Min Value = 1");
                }
                _maxSize = value; 
            }
        }//MaxSize

        /// <summary>
        /// How many files with rotated logs should be kept
        /// </summary>
        public int FileCount
        {
            get {return _fileCount; }
            set
            {
                if(LogThreadRunning)
                {
                    throw new InvalidOperationException("Logging allready running");
                }
                if(value < 1)
                {
                    throw new ArgumentOutOfRangeException("Min Value = 1");
                }
                 _fileCount = value; 
            }
        }//FileCount

        /// <summary>
        /// FileName for the first file in the rotating logger
        /// The next files get a subsequent number at the end.
        /// </summary>
        public string FileName
        {
            get {return _fileName; }
            set 
            {
                if (LogThreadRunning)
                {
                    throw new InvalidOperationException("Logging allready running");
                }
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                // The name goes straight into Path.Combine, so characters that are invalid in file
                // names are rejected here instead of failing later during rotation.
                if (!CheckInvalidFileNameChars(value))
                {
                    throw new ArgumentException("Invalid Chars");
                }
                if (value == string.Empty)
                {
                    throw new ArgumentException("string can not be empty");
                }
                _fileName = value;
            }
        }//FileName

        /// <summary>
        /// checks if a new file must be opened. If yes, this is done in this method.
        /// </summary>
        /// <exception cref="T:System.IO.IOException">Any IO exception </exception>
        protected override bool CheckCreateNewLog(out string err)
        {
            err = "";
            // Below the size limit the current file stays open and nothing is renamed.
            if (!MaxSizeReached()) return true;
            try
            {
                // Rotation must finish before InitLogFile opens a fresh file under the unnumbered
                // name, otherwise the new file would collide with the one being moved.
                RotateLog();
                InitLogFile();
                return true;
            }
            catch (Exception ex)
            {
                // IO failures during rotation are returned as text rather than thrown, so the
                // caller decides how to report them.
                err = ex.Message;
                return false;
            }
        }//CheckCreateNewLog

        /// <summary>
        /// Override the default InitLogFile method, because we need special ways to
        /// create the file name in our rotating logfile
        /// </summary>
        protected override void InitLogFile()
        {
            string filePathName = Path.Combine(FilePath, GetFileName(FileName));
            base.InitLogFile(filePathName);
        }//InitLogFile
        
        
        /// <summary>
        /// Check, if MaxSize has been reached with the current logfile
        /// </summary>
        private bool MaxSizeReached()
        {
            try
            {
                // If the size cannot be read, the file is treated as not full, so a failed size
                // query never triggers a rotation.
                return (LogFileSize >= MaxSize);
            }
            catch(Exception)
            {
                return false;
            }
            
        }//MaxSizeReached

        /// <summary>
        /// rotate all files 
        /// delete last file,
        /// rename the other ones with new numbers
        /// </summary>
        /// <exception cref="T:System.IO.IOException">any IO exception</exception>
        private void RotateLog()
        {
            // Numbered files run from 0 to FileCount - 1. With FileCount = 2 only number 0 is kept
            // and number 1 is deleted before the shift.
            int lastFileNb = FileCount - 1;
            string filePathName = Path.Combine(FilePath, GetFileName(FileName, lastFileNb));
            if (File.Exists(filePathName))
            {
                File.Delete(filePathName);
            }
            string oldFileName;
            int newFileNb;
            // The loop runs from the highest number down so each move targets a slot that was just
            // emptied; counting up would overwrite the next file.
            for (int i = lastFileNb - 1; i >= 0; i--)
            {
                newFileNb = i + 1;
                oldFileName = Path.Combine(FilePath, GetFileName(FileName, i));
                if (File.Exists(oldFileName))
                {
                    File.Move(oldFileName, Path.Combine(FilePath, GetFileName(FileName, newFileNb)));
                }
            }//for
            //finally, move the current logfile to Logfile0.
            newFileNb = 0;
            // The live unnumbered file becomes number 0. File.Move throws if it is missing, and
            // CheckCreateNewLog turns that into an error.
            File.Move(Path.Combine(FilePath, GetFileName(FileName)), Path.Combine(FilePath, GetFileName(FileName, newFileNb)));
        }//RotateLog

        /// <summary>
        /// Build the filename + number for this fileNb, 
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">
        /// if firstFileName == null.</exception>
        private string GetFileName(string firstFileName, int fileNb)
        {
            //create the leading name in a string builder
            if(firstFileName == null)
            {
                throw new ArgumentNullException();
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(firstFileName);
            // The suffix and its separator are added only when a suffix is set, giving for example
            // RotLog0.log or RotLog_x0.log.
            if( FileNameSuffix != string.Empty)
            {
                sb.Append(SuffixSeparator);
                sb.Append(FileNameSuffix);
            }
            sb.Append(fileNb);
            sb.Append(".");
            sb.Append(FileExtension);
            return sb.ToString();
        }//GetFileName

    }//RotatingLogFile
}
