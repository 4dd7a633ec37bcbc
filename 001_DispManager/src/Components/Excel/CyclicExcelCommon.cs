/*
 * These are the event argument types that CyclicExcelReader raises. One carries the DataSet from a
 * successful read. The other carries an error kind and its exception.
 */
using System;
using System.Data;

namespace DispManager.Components.Excel
{
    public class CycleExcelReaderDataEventArgs : EventArgs
    {
        public DataSet Data { get; private set; }
        public CycleExcelReaderDataEventArgs(DataSet ds)
            : base()
        {
            this.Data = ds;
        }
    }//CycleExcelReaderDataEventArgs

    public class CyclicExcelReaderErrorEventArgs : EventArgs
    {
        public CyclicExcelReaderError Error { get; private set; }
        public Exception Exception { get; private set; }

        public CyclicExcelReaderErrorEventArgs(CyclicExcelReaderError error, Exception exception)
            :base()
        {
            Error = error;
            // This is null for FileNotFound, which the reader reports without an exception.
            Exception = exception;
        }
    }//CyclicExcelReaderErrorEventArgs
}
