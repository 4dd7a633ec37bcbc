/*
 * Writes a plain-text report about an exception to a file. The caller sets ExceptionInfo, Path and
 * FileName, then calls Export; the two path setters keep FilePath equal to their combination.
 * CreateExportContent builds four sections (General, Stack Trace, Application, Advanced) from the
 * exception and from the environment values ExceptionInfo exposes. It uses GetExceptionTree for a
 * one-line chain of exception types and GetInnerExceptionTreeAdvanced for details of each inner
 * exception. After Export, the text written is also kept in ExceptionContent.
 */
namespace DispManager.Diagnostics
{
    using System;
    using System.Text;
    using System.IO;

    class ExceptionExporter
    {
        #region Local member fields

        /// <summary>
        /// Backing fields for Path and FileName. Both start empty, so either setter can combine
        /// with the other before that one has been set.
        /// </summary>
        private string _path;
        private string _fileName;

        #endregion
 
        #region Construction & Destruction

        public ExceptionExporter()
        {            
            // FilePath is left null here and is only derived once Path or FileName is assigned.
            this.ExceptionContent = "";
            this._path = "";
            this._fileName = "";
        }

        #endregion

        #region Properties

        public ExceptionInformation ExceptionInfo { get; set; }

        public string Path
        {
            get
            {
                return this._path;
            }
            set
            {
                this._path = value;
                // FilePath is recomputed on every assignment, so the order of setting Path and
                // FileName does not matter. With Path still empty, Combine("", "report.txt") gives
                // "report.txt", which File.Create resolves against the current directory.
                this.FilePath = System.IO.Path.Combine(this._path, this.FileName);
            }
        }

        public string FileName
        {
            get
            {
                return this._fileName;
            }
            set
            {
                this._fileName = value;
                this.FilePath = System.IO.Path.Combine(this.Path, this._fileName);
            }
        }

        /// <summary>
        /// Only the Path and FileName setters change this value.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Empty until Export runs; afterwards it holds the exact report text written to the file.
        /// </summary>
        public string ExceptionContent { get; private set; }

        #endregion

        #region Public functions

        /// <summary>
        /// Creates or overwrites the file at FilePath with a 1024-byte buffer, then builds the
        /// report and writes it in one call. ExceptionInfo must be set first, because the report
        /// reads it without a null check.
        /// </summary>
        public void Export()
        {
            using (FileStream fs = File.Create(this.FilePath, 1024))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    this.ExceptionContent = this.CreateExportContent();

                    sw.Write(this.ExceptionContent);

                    sw.Close();
                    fs.Close();
                }
            }
        }

        #endregion

        #region Local member functions

        private string CreateExportContent()
        {
            // The exception may be null. Each exception-specific line then prints an empty value,
            // while environment lines such as assembly, thread, memory and operating system are
            // still filled from ExceptionInfo.
            Exception e = this.ExceptionInfo.Exception;
            string tryLine = "";
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("General");
            builder.AppendLine("============");
            builder.Append("Exception Message: ");
            builder.AppendLine((e == null) ? "" : (tryLine = e.Message));
            builder.Append("Exception: ");
            builder.AppendLine(this.GetExceptionTree(e));
            builder.Append("Function: ");
            builder.AppendLine((e == null) ? "" : (tryLine = this.ExceptionInfo.GetMethodName(e)));
            builder.Append("Class: ");
            builder.AppendLine((e == null) ? "" : (tryLine = this.ExceptionInfo.GetClassName(e)));
            builder.Append("Assembly: ");
            builder.AppendLine(this.ExceptionInfo.AssemblyName);
            builder.Append("AppDomain: ");
            builder.AppendLine(this.ExceptionInfo.AppDomainName);
            builder.Append("Source File: ");
            builder.AppendLine((e == null) ? "" : (tryLine = this.ExceptionInfo.GetFileName(e)));
            builder.Append("Line/Column: ");
            builder.AppendLine((e == null) ? "" : (tryLine = this.ExceptionInfo.GetFileLineNumber(e).ToString() + "/" + this.ExceptionInfo.GetFileColumnNumber(e).ToString()));
            builder.Append("IL-/Native-Offset: ");
            builder.AppendLine((e == null) ? "" : (tryLine = this.ExceptionInfo.GetILOffset(e).ToString() + "/" + this.ExceptionInfo.GetNativeOffset(e).ToString()));
            builder.Append("Thread-ID: ");
            builder.AppendLine(this.ExceptionInfo.ThreadId.ToString());
            builder.Append("Phys. Memory: ");
            builder.AppendLine(this.ExceptionInfo.WorkingSet.ToString());
            builder.Append("Thread-User: ");
            builder.AppendLine(this.ExceptionInfo.ThreadUser);
            // Each section ends with a blank line so the headings stand apart in the file.
            builder.AppendLine();

            builder.AppendLine("Stack Trace");
            builder.AppendLine("============");
            builder.AppendLine((e == null) ? "" : (tryLine = this.ExceptionInfo.GetStackTrace(e)));
            builder.AppendLine();

            builder.AppendLine("Application");
            builder.AppendLine("============");
            builder.Append("Title: ");
            builder.AppendLine(this.ExceptionInfo.ProductName);
            builder.Append("Version: "); 
            builder.AppendLine(this.ExceptionInfo.ProductVersion);
            builder.Append("Execution Directory: "); 
            builder.AppendLine(this.ExceptionInfo.ExecutablePath);
            builder.Append("Operating System: "); 
            builder.AppendLine(this.ExceptionInfo.OperatingSystem.ToString());
            builder.Append(".NET Framework: "); 
            builder.AppendLine(this.ExceptionInfo.FrameworkVersion.ToString());
            builder.AppendLine();
            
            builder.AppendLine("Advanced");
            builder.AppendLine("============");
            // The outermost exception already appears under General and Stack Trace, so this part
            // lists only the exceptions nested inside it.
            builder.AppendLine("InnerException: ");
            builder.AppendLine();
            builder.AppendLine(this.GetInnerExceptionTreeAdvanced(e));
            
            return builder.ToString();
        }

        /// <summary>
        /// Builds the chain of type names from the outer exception inward. Example: an
        /// InvalidOperationException wrapping an IOException gives
        /// "System.InvalidOperationException--&gt;System.IO.IOException". A null exception gives an
        /// empty string.
        /// </summary>
        private string GetExceptionTree(
            Exception ex)
        {
            if ( ex == null )
            {
                return "";
            }

            StringBuilder builder = new StringBuilder();
            Exception currEx = ex;

            builder.Append(ex.GetType().ToString());

            while (currEx.InnerException != null)
            {
                currEx = currEx.InnerException;
                builder.Append("-->");
                builder.Append(currEx.GetType().ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Walks the same chain but skips the outermost exception. For each inner exception it
        /// writes "--&gt;" with the type name, then its message and stack trace on separate lines,
        /// then a blank line. It returns an empty string when the input is null or has no inner
        /// exception.
        /// </summary>
        private string GetInnerExceptionTreeAdvanced(
            Exception ex)
        {
            if ( ex == null )
            {
                return "";
            }

            StringBuilder builder = new StringBuilder();
            Exception currEx = ex;

            while (currEx.InnerException != null)
            {
                currEx = currEx.InnerException;
                builder.Append("-->");
                builder.AppendLine(currEx.GetType().ToString());

                builder.AppendLine(currEx.Message);

                builder.AppendLine(currEx.StackTrace);

                builder.AppendLine();
            }

            return builder.ToString();
        }

        #endregion
    }
}
