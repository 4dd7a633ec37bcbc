/*
 * Holds a command name and an optional fixed-size argument array and renders them as one
 * space-separated line.
 */
using System;
using System.Linq;
using System.Text;

namespace XC4.CmdInterface
{
    internal class XC4Command
    {
        // data
        public const string DELIMITER = " ";

        private string _name;

        private string[] _args = null;

        private int _allowedArgs = 0;

        // properties
        public string Name { get { return _name; } }

        /// <summary>
        /// A null value is ignored and keeps the current arguments; otherwise the length must equal
        /// AllowedArgs or ArgumentOutOfRangeException is thrown.
        /// </summary>
        public string[] Args { get { return _args; } 
                               set { if (value != null)
                                        if(_allowedArgs == value.Length)
                               _args = value;
                                    else
                                        throw new ArgumentOutOfRangeException();
                               } }

        public int AllowedArgs { get { return _allowedArgs; } }

        // Constructor
        public XC4Command(string name, int args)
        {
            _name = name;
            _allowedArgs = args;
        }

        public string Format()
        {
            StringBuilder command = new StringBuilder(_name);

            // Without arguments the result is just the name; with name "get" and args {"a","b"},
            // each argument is prefixed by DELIMITER, giving "get a b".
            if(null != _args && 0 < _args.Length)
            {
                foreach(string str in _args)
                {
                    command.Append(DELIMITER);
                    command.Append(str);
                }
            }
            return command.ToString();
        }
    }
}
