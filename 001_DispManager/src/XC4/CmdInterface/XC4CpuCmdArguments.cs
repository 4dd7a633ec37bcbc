/*
 * Holds string constants for the XC4 CPU command arguments, grouped into static classes by
 * argument family.
 */
namespace XC4.CmdInterface
{
    internal static class XC4CpuCmdPrefixArgs
    {
        public const string DelPrefix = ".";
    }

    internal static class XC4CpuCmdShowArgs
    {
        public const string Out = @"Out";
        public const string Rdr = @"Rdr";
    }

    internal static class XC4CpuCmdSysArgs
    {
        /// <summary>
        /// These are joined with DelPrefix, so EnableAmbient is ".EnableAmbient" and IdNumber is
        /// ".IdNumber", and changing DelPrefix changes both.
        /// </summary>
        public const string EnableAmbient = XC4CpuCmdPrefixArgs.DelPrefix + @"EnableAmbient";
        public const string IdNumber = XC4CpuCmdPrefixArgs.DelPrefix + @"IdNumber";
    }

    internal static class XC4CpuCmdS0Args
    {
        public const string Energy = @"energy";
        public const string EnergyReset = @"reset";
        public const string EnergyWrite = @"write";
        public const string EnergyRead = @"read";

        public const string Counter = @"counter";
        public const string Setup = @"setup";
    }
}
