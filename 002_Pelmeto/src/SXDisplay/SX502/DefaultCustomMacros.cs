/*
 * Builds a fixed set of three custom macros, each created from its name wrapped in '{' and '}',
 * and gives every macro a single space as its starting content.
 */
namespace Pelmeto.SXDisplay.SX502
{

    public class DefaultCustomMacros : SXCustomMacros
    {
        /// <summary>
        /// Each value is the array slot that the constructor fills for that macro, so casting a
        /// member to int indexes Macros directly.
        /// </summary>
        public enum MacroIndex
        {
            Soll = 0,
            Ist = 1,
            Trend = 2
        }

        public CustMacro[] Macros
        {
            get { return _macros; }
        }

        public DefaultCustomMacros()
        {
            _macros = new CustMacro[3];
            _startChar = '{';
            _endChar = '}';
            _macros[(int)MacroIndex.Soll] = new CustMacro(_startChar + "Soll" + _endChar);
            _macros[(int)MacroIndex.Ist] = new CustMacro(_startChar + "Ist" + _endChar);
            _macros[(int)MacroIndex.Trend] = new CustMacro(_startChar + "Trend" + _endChar);

            for (int i = 0; i < _macros.Length; i++)
            {
                _macros[i].Content = " ";
            }
        }
    }
}
