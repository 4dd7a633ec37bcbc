/*
 * Writes log lines to a file on a background thread. Log formats content through LogFormatter and
 * enqueues it under a lock. The queue holds at most MaxLogQueueEntries lines, and the oldest is
 * dropped when it is full. The thread wakes on the new-log event and drains the queue. Before each
 * write it asks the subclass, through CheckCreateNewLog and InitLogFile, which file to use. After
 * a failed write it keeps the entry, counts the failure, and raises ErrorEvent once the count
 * reaches MaxWriteErrCount. It then pauses up to WriteErrDelay seconds, unless TriggerLogging or
 * Stop cuts the pause short. Settings are frozen while the thread runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace DispManager.Components.Logging {
    public abstract class LogFile {
        private FileInfo _logFile;
        private Thread _logThread;
        private int _writeErrCount;
        private string _fileExtension;
        private string _fileNameSuffix;
        private string _suffixSeparator;
        private string _filePath;
        private int _maxLogQueueEntries;
        private int _maxWriteErrCount;
        private int _writeErrDelay;
        private int _writeDelayMS;
        private ILogFormatter _logFormatter;
        /// <summary>
        /// Holds already formatted lines. It is read and written only inside locks on
        /// _syncLogQueue, because Log runs on caller threads and GetLogEntry runs on the log
        /// thread.
        /// </summary>
        private Queue<String> _logQueue=new Queue<string>();

        private object _syncLogQueue=new object();
        /// <summary>
        /// Signalled by Log to wake the thread. As an auto-reset event it clears when a wait
        /// returns, and one signal can cover many queued entries because the thread drains the
        /// whole queue.
        /// </summary>
        private AutoResetEvent _newLogEvent=new AutoResetEvent(false);
        private AutoResetEvent _stopLoggingEvent=new AutoResetEvent(false);
        /// <summary>
        /// A manual-reset event, so it stays set until the log thread resets it before handling the
        /// next entry. A trigger given during an error pause therefore ends only that pause.
        /// </summary>
        private ManualResetEvent _triggerLoggingEvent= new ManualResetEvent(false);


        /// <summary>
        /// LogFormatter is not given a default here. It must be assigned before Log is called,
        /// because Log calls LogFormatter.Format.
        /// </summary>
        public LogFile() {
            this.FileExtension="log";
            this.FileNameSuffix="";
            this.SuffixSeparator="-";
            this.FilePath="";
            this.LogThreadRunning=false;
            this.MaxLogQueueEntries=20;
            this.MaxWriteErrCount=3;
            this.WriteErrDelay=60;  //60 sec
            this.WriteDelayMS=500;
        }

        public string FileExtension {
            get {
                return _fileExtension;
            }
            // Each configuration setter refuses changes while the log thread runs, because the
            // file name and the limits are read by that thread.
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value==null)
                    throw new ArgumentNullException();
                if (!this.CheckInvalidFileNameChars(value))
                    throw new ArgumentException("Invalid Chars");
                _fileExtension=value;
            }
        }
        public string FileNameSuffix {
            get {
                return _fileNameSuffix;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value==null)
                    throw new ArgumentNullException();
                if (!this.CheckInvalidFileNameChars(value))
                    throw new ArgumentException("Invalid Chars");
                _fileNameSuffix=value;
            }
        }
        public string SuffixSeparator {
            get {
                return _suffixSeparator;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value==null)
                    throw new ArgumentNullException();
                if (!this.CheckInvalidFileNameChars(value))
                    throw new ArgumentException("Invalid Chars");
                _suffixSeparator=value;
            }
        }
        public string FilePath {
            get {
                return _filePath;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value==null)
                    throw new ArgumentNullException();
                if (!this.CheckInvalidPathChars(value))
                    throw new ArgumentException("Invalid Chars");
                _filePath=value;
            }
        }
        public int MaxLogQueueEntries {
            get {
                return _maxLogQueueEntries;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value<1)
                    throw new ArgumentOutOfRangeException("Min Value = 1");
                _maxLogQueueEntries=value;
            }
        }
        public int MaxWriteErrCount {
            get {
                return _maxWriteErrCount;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value<1)
                    throw new ArgumentOutOfRangeException("Min Value = 1");
                _maxWriteErrCount=value;
            }
        }
        /// <summary>
        /// Counted in seconds by the log thread, unlike WriteDelayMS, which is the wait timeout in
        /// milliseconds.
        /// </summary>
        public int WriteErrDelay {
            get {
                return _writeErrDelay;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value<1)
                    throw new ArgumentOutOfRangeException("Min Value = 1");
                _writeErrDelay=value;
            }
        }
        public int WriteDelayMS {
            get {
                return _writeDelayMS;
            }
            set {
                if (this.LogThreadRunning)
                    throw new InvalidOperationException("Logging allready running");

                if (value<1)
                    throw new ArgumentOutOfRangeException("Min Value = 1");
                _writeDelayMS=value;
            }
        }
        public ILogFormatter LogFormatter {
            get {
                return _logFormatter;
            }
            set {
                if (value==null)
                    throw new ArgumentNullException();
                _logFormatter=value;
            }
        }
        /// <summary>
        /// True if the LogThread is Running, otherwise false
        /// </summary>
        protected bool LogThreadRunning { get; private set; }
        /// <summary>
        /// Refresh re-reads the file's metadata, so the length includes writes made since the
        /// FileInfo was created. Reading it before a file has been initialized throws.
        /// </summary>
        protected long LogFileSize {
            get {
                if (_logFile==null)
                    throw new InvalidOperationException("Log File not initialized");
                _logFile.Refresh();
                return _logFile.Length;
            }
        }


        /// <summary>
        /// LogThreadRunning is set only inside the thread itself, so the running check here and in
        /// the setters sees true only after the thread has begun.
        /// </summary>
        public void Start() {
            if (this.LogThreadRunning)
                return;

            // Rebuilds the queue with capacity MaxLogQueueEntries and keeps entries logged before
            // Start in their order.
            lock (this._syncLogQueue) {
                Queue<string> newQueue=new Queue<string>(this.MaxLogQueueEntries);
                if (_logQueue!=null&&_logQueue.Count>0) {
                    while (_logQueue.Count>0)
                        newQueue.Enqueue(_logQueue.Dequeue());
                }
                _logQueue=newQueue;
            }
            // The directory and the file must exist before the thread starts, because
            // WriteToLogFile appends through _logFile.
            CreateDirectory(FilePath);
            InitLogFile();
            _writeErrCount=0;
            // A background thread does not keep the process alive. Stop must be called to let it
            // finish writing its queue.
            _logThread=new Thread(this.LogThread);
            _logThread.IsBackground=true;
            _logThread.Start();
        }
        public void Stop() {
            if (!this.LogThreadRunning)
                return;

            // The log thread sees this event either in its idle wait or during an error pause.
            // Join blocks until the thread has left its loop.
            _stopLoggingEvent.Set();
            _logThread.Join();
        }

        /// <summary>
        /// Triggers the writing to the file, must be used when the WriteDelayMS attribute is set to a high value
        /// </summary>
        public void TriggerLogging() {
            this._triggerLoggingEvent.Set();
        }
        /// <summary>
        /// Null content is logged as an empty line. The array overload throws on null instead.
        /// </summary>
        public void Log(string content) {
            if (content==null)
                content="";
            lock (this._syncLogQueue) {
                // Drops the oldest line when the queue is full. With MaxLogQueueEntries 20, a 21st
                // pending line evicts the first one.
                if (_logQueue.Count>=this.MaxLogQueueEntries)
                    this._logQueue.Dequeue();
                _logQueue.Enqueue(this.LogFormatter.Format(content));
            }
            this._newLogEvent.Set();
        }
        public void Log(string[] content) {
            if (content==null)
                throw new ArgumentNullException();

            lock (this._syncLogQueue) {
                if (_logQueue.Count>=this.MaxLogQueueEntries)
                    this._logQueue.Dequeue();
                _logQueue.Enqueue(this.LogFormatter.Format(content));
            }
            this._newLogEvent.Set();
        }
        #region Log Thread

        public event EventHandler<LogFileErrEventArgs> ErrorEvent;

        private void OnErrorEvent(LogFileErrEventArgs args) {
            if (args==null)
                throw new ArgumentNullException();

            // Copies the delegate so a handler removed between the check and the call cannot cause
            // a null invoke. Handlers run on the log thread.
            var handler=this.ErrorEvent;
            if (handler!=null)
                handler(this, args);
        }

        private void LogThread() {
            this.LogThreadRunning=true;
            DateTime errMessageSent=DateTime.Now;

            // WaitAny reports the lowest signalled index, so new entries take precedence over stop
            // in the idle wait. In the error wait, stop takes precedence over trigger.
            WaitHandle[] newLogWait=new WaitHandle[2];
            WaitHandle[] waitErrorWait=new WaitHandle[2];
            newLogWait[0]=this._newLogEvent;
            newLogWait[1]=this._stopLoggingEvent;

            waitErrorWait[0]=this._stopLoggingEvent;
            waitErrorWait[1]=this._triggerLoggingEvent;

            while (true) {
                // A timeout returns WaitHandle.WaitTimeout, which matches neither branch, so the
                // loop simply waits again.
                int waitHandleId=WaitHandle.WaitAny(newLogWait, this.WriteDelayMS);

                //this._newLogEvent -> new Log
                if (waitHandleId==0) {
                    //Log until no log to log in the queue
                    string logEntry=this.GetLogEntry();
                    while (logEntry!=null) {
                        // Clears any earlier trigger so that only a TriggerLogging call made after
                        // this point can cut short the error pause.
                        this._triggerLoggingEvent.Reset();
                        string err;

                        //LogFile create a new File (DailyLogFile)  
                        bool createNewLogResult=CheckCreateNewLog(out err);

                        // If the subclass cannot prepare the file, the write is skipped and
                        // counted as a failure, and the same entry is kept for the next attempt.
                        if (!createNewLogResult)
                            _writeErrCount++;
                        else {
                            bool writeLogFileResult=WriteToLogFile(logEntry, out err);

                            if (!writeLogFileResult) {
                                _writeErrCount++;
                            } else {
                                // Only a successful write resets the error count and takes the
                                // next entry, so a failing entry is retried rather than lost.
                                _writeErrCount=0;
                                logEntry=this.GetLogEntry();
                            }
                        }

                        // Once the count reaches the limit, the event is raised again on every
                        // further failure. With MaxWriteErrCount 3, failures three, four and so on
                        // each raise it.
                        if (_writeErrCount>=this.MaxWriteErrCount) {
                            OnErrorEvent(new LogFileErrEventArgs(err));
                        }
                        // The pause is measured from this failure: it lasts up to WriteErrDelay
                        // seconds, checked every 500 ms.
                        if (_writeErrCount> 0) {
                            errMessageSent = DateTime.Now;
                            TimeSpan diff = DateTime.Now - errMessageSent;

                            while (diff.TotalSeconds < this.WriteErrDelay) {
                                int triggerEvent=WaitHandle.WaitAny(waitErrorWait, 500);
                                // Stop during an error pause ends the thread at once, and
                                // unwritten entries stay in the queue.
                                if (triggerEvent==0) {
                                    this.LogThreadRunning=false;
                                    return;
                                }
                                // TriggerLogging ends the pause early, and the loop retries the
                                // entry immediately.
                                if (triggerEvent==1)
                                    break;
                                diff = DateTime.Now - errMessageSent;
                            }
                        }
                    }
                } else if (waitHandleId==1) {
                    //_stopLoggingEvent
                    break;
                }
            }
            this.LogThreadRunning=false;
        }

        /// <summary>
        ///  Gets a log entry from the Log Queue
        /// </summary>
        /// <returns></returns>
        private string GetLogEntry() {
            // Returns null when the queue is empty, which ends the drain loop in LogThread.
            lock (this._syncLogQueue) {
                if (_logQueue.Count>0) {
                    return _logQueue.Dequeue();
                }
                return null;
            }
        }
        protected abstract bool CheckCreateNewLog(out string err);
        /// <summary>
        /// Writes the entry to the log file
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private bool WriteToLogFile(string entry, out string err) {
            err="";

            try {
                // Opens and closes the file for each entry, so no handle is held between writes
                // and the subclass can switch files freely. Any exception becomes a false result
                // with its message.
                using (StreamWriter sw=_logFile.AppendText()) {
                    sw.WriteLine(entry);
                    sw.Flush();
                }
                return true;
            } catch (Exception e) {
                err=e.Message;

                return false;
            }
        }
        private void CreateDirectory(string path) {
            if (!System.IO.Directory.Exists(path)) {
                System.IO.Directory.CreateDirectory(path);
            }
        }
        protected abstract void InitLogFile();
        protected void InitLogFile(string fullFilePath) {
            if (fullFilePath==null)
                throw new ArgumentNullException();

            // Creates an empty file if none exists and disposes the stream at once. Refresh
            // updates Exists and Length for later reads.
            _logFile=new FileInfo(fullFilePath);
            if (!_logFile.Exists) {
                using (_logFile.Create()) { }
                _logFile.Refresh();
            }
        }

        /// <summary>
        /// Builds base, then separator and suffix only when the suffix is non-empty, then a dot and
        /// the extension. For example, "daily" gives "daily.log", or "daily-a.log" with suffix "a".
        /// </summary>
        protected string GetFileName(string firstFileName) {
            if (firstFileName==null)
                throw new ArgumentNullException();
            StringBuilder fileName=new StringBuilder();

            fileName.Append(firstFileName);
            if (this.FileNameSuffix!=string.Empty) {
                fileName.Append(this.SuffixSeparator);
                fileName.Append(this.FileNameSuffix);
            }
            fileName.Append(".");
            fileName.Append(this.FileExtension);
            return fileName.ToString();
        }
        /// <summary>
        /// Returns false as soon as any character that Path reports as invalid in a file name
        /// appears in the value.
        /// </summary>
        protected bool CheckInvalidFileNameChars(string value) {
            if (value==null)
                throw new ArgumentNullException();

            char[] invalidChars=Path.GetInvalidFileNameChars();
            foreach (char invalidChar in invalidChars) {
                if (value.Contains(invalidChar))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks against Path's invalid path characters, which allow separators such as directory
        /// slashes that file names reject.
        /// </summary>
        protected bool CheckInvalidPathChars(string value) {
            if (value==null)
                throw new ArgumentNullException();

            char[] invalidChars=Path.GetInvalidPathChars();
            foreach (char invalidChar in invalidChars) {
                if (value.Contains(invalidChar))
                    return false;
            }
            return true;
        }
        #endregion
    }
}
