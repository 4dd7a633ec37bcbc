/*
 * Keeps named parameters in two dictionaries and builds the keys and dotted names for them.
 * Derived classes call AddParam or the indexed Add methods from their constructors, then read
 * entries back through GetParamKey or GetIndexParamKey with the same enum type, enum name and
 * index. The delimiter given to the constructor joins every name part, in both the verbose names
 * and the lookup keys. Outside callers can fetch a parameter by verbose name or get all of them as
 * an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace XC4.CmdInterface
{
    public abstract class XC4ParamHandler
    {
        // constructor: namespace delimiter needed
        public XC4ParamHandler(string namespaceDelimiter)
        {
            NAMESPACE_DELIMITER = namespaceDelimiter;
        }

        /// <summary>
        /// Debug diagnostics
        /// </summary>
        public void Trace()
        {
            DictTrace(_dictParams);
        }

        /// <summary>
        /// Retrieves a named parameter
        /// </summary>
        /// <param name="name">name</param>
        /// <returns>the parameter or null, if not found</returns>
        public XC4Parameter GetParamByName(string name)
        {
            XC4Parameter param;
            // Returns null for an unknown name, unlike EthModuleParamHandler's enum-based getters,
            // which index the dictionary directly and throw.
            return _dictNamedParams.TryGetValue(name, out param) ? param : null;
        }

        /// <summary>
        /// Retrieves all available parameters
        /// </summary>
        /// <returns>Array of available parameters</returns>
        public XC4Parameter[] GetAllParameter()
        {
            // Copies the values into a new array in the dictionary's enumeration order; changing
            // the array does not add or remove parameters.
            var arrOfParams = new XC4Parameter[_dictParams.Count];
            int i = 0;
            foreach (KeyValuePair<string, XC4Parameter> kvPair in _dictParams)
                arrOfParams[i++] = kvPair.Value;
            return arrOfParams;
        }

        /// <summary>
        /// The index is written in plain decimal after digitName, whatever format the verbose name
        /// used, so hex-indexed entries are still looked up by the int index. With a "." delimiter,
        /// digitName "", digit 10 and name "Factor" give the type name followed by ".10.Factor".
        /// </summary>
        protected string GetIndexParamKey(string paramName, Type paramType, string digitName, int digit)
        {
            var sbName = new StringBuilder();
            sbName.Append(paramType.ToString());
            sbName.Append(NAMESPACE_DELIMITER);
            sbName.Append(digitName);
            sbName.AppendFormat("{0}", digit);
            sbName.Append(NAMESPACE_DELIMITER);
            sbName.Append(paramName);
            return sbName.ToString();
        }

        protected string GetParamKey(string paramName, Type paramType)
        {
            var sbName = new StringBuilder();
            sbName.Append(paramType.ToString());
            sbName.Append(NAMESPACE_DELIMITER);
            sbName.Append(paramName);
            return sbName.ToString();
        }

        /// <summary>
        /// Both dictionaries use Add, so a second parameter with the same enum key or the same
        /// verbose name throws ArgumentException.
        /// </summary>
        protected void AddParam(string header, string name, string paramEnumName, Type paramType)
        {
            // create a new enumerated cmdParam
            string verboseName = ToNameSpace(new[] { header, name });
            var xc4Param = new XC4Parameter(verboseName, "");

            // init dictionary
            _dictParams.Add(GetParamKey(paramEnumName, paramType), xc4Param);
            _dictNamedParams.Add(xc4Param.Name, xc4Param);
        }

        protected void AddDecIndexParam(string header, string name,
                                   string indexName, int index, int indexMinDigits,
                                   string paramEnumName, Type paramType)
        {
            // With indexMinDigits 3 the format is "{0:D3}", so index 7 appears as "007"; with 1 it
            // is the bare number.
            string indexFormat = "{0:D" + indexMinDigits + "}";
            AddIndexParam(header, name, indexName, index, indexFormat, paramEnumName, paramType); 
        }

        protected void AddHexIndexParam(string header, string name,
                                   string indexName, int index, int indexMinDigits,
                                   string paramEnumName, Type paramType)
        {
            // Lowercase hex, zero-padded: index 10 with 2 digits gives "0a".
            string indexFormat = "{0:x" + indexMinDigits + "}";
            AddIndexParam(header, name,indexName, index, indexFormat, paramEnumName, paramType);   
        }

        private void AddIndexParam(string header, string name,
                                   string indexName, int index, string indexFormat,
                                   string paramEnumName, Type paramType)
        {
            // indexName is put in front of the formatted index, so "ch" with "{0:D2}" and 5 gives
            // "ch05"; with an empty indexName only the number remains.
            string usedIndex = string.Format((indexName + indexFormat), index);
            string verboseName = ToNameSpace(new[] { header, usedIndex, name });
            var param = new XC4Parameter(verboseName, "");
            _dictParams.Add(GetIndexParamKey(paramEnumName, paramType, indexName, index), param);
            _dictNamedParams.Add(param.Name, param);
        }

        protected string ToNameSpace(string[] naming)
        {
            if (naming == null)
                throw new ArgumentNullException("naming");

            var sb = new StringBuilder();
            foreach (string str in naming)
            {
                // Empty parts are skipped without adding a delimiter, so {"Eth", "", "System"}
                // yields "Eth.System" and an all-empty array yields "".
                if (str == "")
                    continue;

                if (sb.Length != 0)
                     sb.Append(NAMESPACE_DELIMITER); 
                sb.Append(str);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Debug-Diagnostics
        /// </summary>
        /// <param name="dict"></param>
        protected void DictTrace(Dictionary<string, XC4Parameter> dict)
        {
            foreach (KeyValuePair<string, XC4Parameter> kvPair in dict)
            {
            }
        }

        // template parameters
        protected readonly string NAMESPACE_DELIMITER;

        // Parameters keyed by their enumeration type and enumeration name (plus index, if any)
        protected Dictionary<string, XC4Parameter> _dictParams = new Dictionary<string, XC4Parameter>();
        // Same parameters but keyed by their verbose name, e.g.: "Eth.System.IpAddr"
        protected Dictionary<string, XC4Parameter> _dictNamedParams = new Dictionary<string, XC4Parameter>();
    }
}
