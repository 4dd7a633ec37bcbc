namespace DispManager.Communication.IcpCon
{
    /// <summary>
    /// Clears the latched inputs ("$AAC"); the module acknowledges with "!AA".
    /// </summary>
    internal class ClearLatchedInputCmd : DconCmd
    {
        public ClearLatchedInputCmd()
                : base("$", "C", 0)
        {
        }
    }
}
