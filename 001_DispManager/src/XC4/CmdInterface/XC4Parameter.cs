namespace XC4.CmdInterface
{
    /// <summary>
    /// A named XC4 parameter with its value as sent or read on the command line. The name is the
    /// key of the handlers' dictionaries, so it cannot change.
    /// </summary>
    public class XC4Parameter
    {
        public XC4Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }
}
