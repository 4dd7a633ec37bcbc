namespace XC4.CmdInterface
{
    /// <summary>
    /// A parameter read back from the XC4, with the read command (Get, Sys, Show, ...) that
    /// produced it.
    /// </summary>
    public class XC4ReadParam : XC4Parameter
    {
        public XC4ReadParam(string readCmd, string name, string value)
            : base(name, value)
        {
            ReadCmd = readCmd;
        }

        public string ReadCmd { get; private set; }
    }
}
