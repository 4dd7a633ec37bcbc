/*
 * Takes a snapshot of the exception together with process and machine state at the moment the
 * object is built. Its helpers read the throwing method and the first stack frame of whatever
 * exception is passed, which may be an inner one rather than the stored Exception. Each helper
 * turns a missing value into an empty string or 0.
 */
namespace DispManager.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// The exception and the state of the process and machine that ExceptionExporter writes into a
    /// crash report.
    /// </summary>
    class ExceptionInformation
    {
        public ExceptionInformation(Exception exception)
        {
            this.Exception = exception;
            // GetEntryAssembly returns null when the process was not started from a managed
            // executable; the executing assembly is used then.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AssemblyName name = assembly.GetName();
            this.AssemblyName = name.FullName;
            this.AppDomainName = AppDomain.CurrentDomain.FriendlyName;
            // This is the thread running the constructor, which need not be the thread that threw.
            this.ThreadId = Thread.CurrentThread.ManagedThreadId;
            this.WorkingSet = Environment.WorkingSet;
            this.ThreadUser = Environment.UserDomainName + "\\" + Environment.UserName;
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            // Without an AssemblyProductAttribute the assembly's simple name serves as product
            // name.
            this.ProductName = (product == null) ? name.Name : product.Product;
            this.ProductVersion = name.Version.ToString();
            this.ExecutablePath = assembly.Location;
            this.OperatingSystem = Environment.OSVersion;
            this.FrameworkVersion = Environment.Version;
        }

        public Exception Exception { get; private set; }
        public string AssemblyName { get; private set; }
        public string AppDomainName { get; private set; }
        public int ThreadId { get; private set; }
        public long WorkingSet { get; private set; }
        public string ThreadUser { get; private set; }
        public string ProductName { get; private set; }
        public string ProductVersion { get; private set; }
        public string ExecutablePath { get; private set; }
        public OperatingSystem OperatingSystem { get; private set; }
        public Version FrameworkVersion { get; private set; }

        public string GetMethodName(Exception e)
        {
            // TargetSite is null when the throwing method cannot be determined, and an empty
            // string is returned then.
            MethodBase method = e.TargetSite;
            return (method == null) ? "" : method.Name;
        }

        public string GetClassName(Exception e)
        {
            MethodBase method = e.TargetSite;
            // DeclaringType is null for a global method; both null cases give an empty string.
            return (method == null || method.DeclaringType == null) ? "" : method.DeclaringType.FullName;
        }

        public string GetFileName(Exception e)
        {
            StackFrame frame = GetFrame(e);
            // StackFrame.GetFileName returns null when no debug symbols are present, which the ??
            // maps to an empty string.
            return (frame == null) ? "" : frame.GetFileName() ?? "";
        }

        public int GetFileLineNumber(Exception e)
        {
            StackFrame frame = GetFrame(e);
            return (frame == null) ? 0 : frame.GetFileLineNumber();
        }

        public int GetFileColumnNumber(Exception e)
        {
            StackFrame frame = GetFrame(e);
            return (frame == null) ? 0 : frame.GetFileColumnNumber();
        }

        public int GetILOffset(Exception e)
        {
            StackFrame frame = GetFrame(e);
            return (frame == null) ? 0 : frame.GetILOffset();
        }

        public int GetNativeOffset(Exception e)
        {
            StackFrame frame = GetFrame(e);
            return (frame == null) ? 0 : frame.GetNativeOffset();
        }

        public string GetStackTrace(Exception e)
        {
            // StackTrace is null for an exception that was created but never thrown.
            return e.StackTrace ?? "";
        }

        /// <summary>
        /// The frame that threw: the first frame of the exception's stack trace.
        /// </summary>
        private static StackFrame GetFrame(Exception e)
        {
            // Passing true captures file, line and column when symbols exist. GetFrame(0) is null
            // for an empty trace, which the callers map to "" or 0. Each call builds a new
            // StackTrace, so reading several frame values walks the trace once per value.
            return new StackTrace(e, true).GetFrame(0);
        }
    }
}
