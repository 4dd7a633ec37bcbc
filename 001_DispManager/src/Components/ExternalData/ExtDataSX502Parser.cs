using System;
using System.Linq;

namespace DispManager.Components.ExternalData
{
    public class ExtDataSX502Parser
    {
        private string _crlf = "\r\n";
        
        /// <summary>
        /// Initializes a new instance of the ExtDataSX502Parser class
        /// </summary>
        public ExtDataSX502Parser()
        { 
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
