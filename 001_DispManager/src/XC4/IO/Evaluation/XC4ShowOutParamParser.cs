/*
 * Extracts a line number and a quoted text from a parameter whose name looks like "Out3" and whose
 * value holds a double-quoted string; Parse runs the two steps in turn and returns false as soon
 * as one fails.
 */
using System;
using XC4.CmdInterface;

namespace XC4.IO.Evaluation
{
    internal class XC4ShowOutParamParser
    {
        public int LineNb { get; private set; }

        public string LineData { get; private set; }

        public XC4ShowOutParamParser()
        {
            LineData = "";
        }

        public bool Parse(XC4Parameter param)
        {
            if(param == null)
                 throw new ArgumentNullException("param");

            // parse line number
            if (!GetLineNb(param))
                return false;

            // parse string data
            if (!GetLineData(param))
                return false;

            return true;
        }

        private bool GetLineNb(XC4Parameter param)
        {
            // The name must start with "Out"; the rest is trimmed and parsed, so "Out 12" gives 12
            // while "Output" fails.
            int ind = param.Name.IndexOf("Out", 0);
            if (ind != 0)
                return false;

            // cut out preceding string: 'Out'
            string strNb = param.Name.Substring("Out".Length, param.Name.Length - "Out".Length);
            strNb = strNb.Trim();
            int nb;
            if (!int.TryParse(strNb, out nb))
                return false;
            // LineNb is set here even if the data step then fails, so after a false return LineNb
            // may be new while LineData still holds its earlier value.
            LineNb = nb;

            return true;
        }

        private bool GetLineData(XC4Parameter param)
        {
            // find start of string
            int ind0 = param.Value.IndexOf('"', 0);
            if(ind0 < 0)
                return false;

            ind0++;
            if(param.Value.Length <= ind0)
                return false;

            int ind1 = param.Value.IndexOf('"', ind0);
            if(ind1 < 0)
                return false;

            // Takes the text between the first two quotes and trims it, so the value = " Hi "
            // gives "Hi"; an opening quote as the last character, or no closing quote, returns
            // false.
            string strData = param.Value.Substring(ind0, ind1 - ind0);          // don't include the closing quote in LineData!
            LineData = strData.Trim();

            return true;
        }
    }
}
