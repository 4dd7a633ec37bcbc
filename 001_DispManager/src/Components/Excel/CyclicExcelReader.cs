using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Data;
using System.Data.OleDb;

namespace DispManager.Components.Excel
{
    /// <summary>
    /// This class reads every x seconds data from an Excel sheet.
    /// It uses the ExcelReader internally
    /// </summary>
    public class CyclicExcelReader : IDisposable
    {
        /// <summary>
        /// This is a threading timer, so ticks and the events they raise run on thread-pool
        /// threads, not the UI thread.
        /// </summary>
        private Timer _readTimer;
        private bool _disposed;
        private bool _running;


        public CyclicExcelReader()
        {
            FirstRowColumnNames = false;
            TreatingDataAsText = false;
            TableNames = new string[] { };
            TableRange = null;
            // The default cycle is 10 seconds; no table names are set and no range restrictions
            // are applied.
            CycleTimeSec = 10;

            // The timer is created without a due time, so it stays idle until Start is called.
            _readTimer = new Timer(ReadTimerTick);
        }//CyclicExcelReader

        

        /// <summary>
        /// The filepathName of the xlsx file, 
        /// may throw exceptions in setter 
        /// Must be set prior START
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">running, stop first</exception>
        /// <exception cref="T:System.ArgumentNullException">if setting null</exception>
        /// <exception cref="T:System.IO.FileNotFoundException">if file does not exists</exception>
        private string _filePath = "";
        public string FilePath
        {
            get {return _filePath; }
            set
            {
                //precond
                if(_running)
                {
                    throw new InvalidOperationException("running, stop first");
                }
                if(value == null)
                {
                    throw new ArgumentNullException();
                }
                // Existence is only checked when the path is set; ReadTimerTick checks again on
                // every tick because the file may be removed later.
                if (!File.Exists(value))
                {
                    throw new FileNotFoundException();
                }
                _filePath = value;
                
            }//set
        }//FilePath

        /// <summary>
        /// Are there cells with columnnames in the file
        /// Must be set prior START, else IOException
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">running, stop first</exception>
        public bool FirstRowColumnNames
        {
            get { return _firstRowColumnNames; }
            set
            {
                if (_running)
                {
                    throw new InvalidOperationException("running, stop first");
                }
                _firstRowColumnNames = value;
            }
        }//FirstRowColumnsNames
        

        /// <summary>
        /// Should all values be treated as text
        /// Must be set prior START, else IOException
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">running, stop first</exception>
        public bool TreatingDataAsText
        {
            get { return _treatingDataAsText; }
            set
            {
                //precond
                if (_running)
                {
                    throw new InvalidOperationException("running, stop first");
                }
                _treatingDataAsText = value;
            }
        }//TreatingDataAsText

        /// <summary>
        /// Possible Tablenames for reading 
        /// Must be set prior START, else IOException
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">running, stop first</exception>
        /// <exception cref="T:System.ArgumentNullException">if giving null</exception>
        private string[] _tableNames;
        public string[] TableNames
        {
            get {return _tableNames; }
            set
            {
                //precond
                if (_running)
                {
                    throw new InvalidOperationException("running, stop first");
                }
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _tableNames = value;
            }
        }

        /// <summary>
        /// Array of range restrictions to use.
        /// Must be set prior START, else IOException
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">running, stop first</exception>
        private TableRange[] _tableRange;
        public TableRange[] TableRange
        {
            get { return _tableRange; }
            set
            {
                //precond
                if (_running)
                {
                    throw new InvalidOperationException("running, stop first");
                }
                _tableRange = value;
            }
        }//TableRange


        /// <summary>
        /// The Time in seconds when a cyclic query is occuring
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">running, stop first</exception>
        private int _cycleTimeSec;
        public int CycleTimeSec
        {
            get {return _cycleTimeSec; }
            set
            {
                //precond
                if (_running)
                {
                    throw new InvalidOperationException("running, stop first");
                }
                // Zero is allowed. With a period of 0 the timer fires only once, right after
                // Start.
                if (value < 0)
                {
                    throw new ArgumentException("<0");
                }
                 _cycleTimeSec = value;
            }
        }//CycleTimeSec
        
        /// <summary>
        /// Is cyclic reading enabled
        /// </summary>
        public bool Running
        {
            get{return _running; }
        }
        
        /// <summary>
        /// Start cyclic reading
        /// The other properties cannot be changed while the procedure is running.
        /// </summary>
        /// <exception cref="T:System.ObjectDisposedException">If instance disposed</exception>
        /// <exception cref="T:System.InvalidOperationException">Allready Running</exception>
        public void Start()
        {
            if(_disposed)
            {
                throw new ObjectDisposedException("CyclicExcelReader");
            }
            //precond
            if(_running)
            {
                throw new InvalidOperationException("Allways running");
            }
            // Due time 0 reads immediately; the period is given in milliseconds, so 10 s becomes
            // 10000.
            _readTimer.Change(0, CycleTimeSec * 1000);
            _running = true;
        }//Start

        /// <summary>
        /// Stop cyclic reading
        /// </summary>
        /// <exception cref="T:System.ObjectDisposedException">If instance disposed</exception>
        public void Stop()
        {
            if(_disposed)
            {
                throw new ObjectDisposedException("CyclicExcelReader");
            }
            // Passing -1 for both values disables the timer. A tick that is already running may
            // still finish and raise events after Stop.
            _readTimer.Change(-1, -1);
            _running = false;
        }//Stop

        /// <summary>
        /// Timer event listener which reads the configured data 
        /// from the excel file.
        /// </summary>
        /// <param name="state"></param>
        private void ReadTimerTick(object state)
        {
            // A missing file is reported as an error event instead of letting the reader throw
            // FileNotFoundException.
            if (!File.Exists(FilePath))
            {
                OnError(CyclicExcelReaderError.FileNotFound, null);
                return;
            }
            try
            {
                // A new reader is built on every tick, so each read uses the settings fixed at
                // Start.
                ExcelReader excelReader = new ExcelReader();
                excelReader.FilePath = FilePath;
                excelReader.FirstRowColumnNames = FirstRowColumnNames;
                excelReader.TreatingDataAsText = TreatingDataAsText;
                DataSet data = excelReader.ReadData(TableNames, TableRange);
                //ok, we should have the data here in the DataSet.
                OnData(data);
            }
            catch (OleDbException ex)
            {
                // OLE DB errors are reported separately from all other failures so subscribers can
                // tell them apart.
                OnError(CyclicExcelReaderError.DataBaseErr, ex);
            }
            catch (Exception ex)
            {
                OnError(CyclicExcelReaderError.UnknownErr, ex);
            }
        }//ReadTimerTick

        /// <summary>
        /// This event is fired when a error occured during the cyclic reading of the
        /// excel file.
        /// </summary>
        public event EventHandler<CyclicExcelReaderErrorEventArgs> Error;
        protected virtual void OnError(CyclicExcelReaderError error, Exception exception)
        {
            // Copying the delegate before the null check keeps an unsubscribe on another thread
            // from causing a null call.
            EventHandler<CyclicExcelReaderErrorEventArgs> handle = this.Error;
            if(handle != null)
            {
                handle(this, new CyclicExcelReaderErrorEventArgs(error, exception));
            }
        }//OnError


        /// <summary>
        /// This event is fired when data from the excel sheet could be read.
        /// </summary>
        public event EventHandler<CycleExcelReaderDataEventArgs> Data;
        protected virtual void OnData(DataSet ds)
        {
            EventHandler<CycleExcelReaderDataEventArgs> handle = this.Data;
            if (handle != null)
            {
                handle(this, new CycleExcelReaderDataEventArgs(ds));
            }
        }//OnData

        /// <summary>
        /// Dispose Managed Resources, no Interop Resources used
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }//Dispose

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/b1yfkh5e(VS.100).aspx=
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Stop must run before _disposed is set, because Stop throws ObjectDisposedException
            // once the flag is set.
            if (!this._disposed & disposing)
            {
                //free other disposable resources
                Stop(); //stops the timer messages from coming
                _readTimer.Dispose(); // dispose the timer
                _disposed = true;
            }
        }//Dispose(bool disposing)
        
        private bool _firstRowColumnNames;

        private bool _treatingDataAsText;
    }//CyclicExcelReader
}
