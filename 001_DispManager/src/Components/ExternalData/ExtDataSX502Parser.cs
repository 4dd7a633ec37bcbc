using System;
using System.Linq;

namespace DispManager.Components.ExternalData
{
    public class ExtDataSX502Parser : IExtDataParser
    {
        private string _crlf = "\r\n";
        
        /// <summary>
        /// Initializes a new instance of the ExtDataSX502Parser class
        /// </summary>
        public ExtDataSX502Parser()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the ExtDataSX502Parser class for the given data descriptor
        /// </summary>
        /// <param name="dataDescriptor">Describes the parsed data to the receiver</param>
        public ExtDataSX502Parser(string dataDescriptor)
        {
            DataDescriptor = dataDescriptor;
        }

        public string Error { get; private set; }
        public string DataDescriptor { get; private set; }
        public object Data { get; private set; }

        /// <summary>
        /// Parses the data into <see cref="Data"/>; a text never fails.
        /// </summary>
        bool IExtDataParser.Parse(string data)
        {
            Data = Parse(data);
            return true;
        }

        /// <summary>
        /// Removes leading and trailing CR and LF characters from the data
        /// </summary>
        /// <param name="data">The data string to parse</param>
        /// <returns>Data without leading and trailing CR and LF</returns>
        public string Parse(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Only CR and LF are removed, and only at the ends. Spaces and any inner line breaks
            // are kept, so "\r\nA\r\nB\n" becomes "A\r\nB".
            string _parsedString = data.Trim(_crlf.ToCharArray());
            
            return _parsedString;
        }
    }
}
