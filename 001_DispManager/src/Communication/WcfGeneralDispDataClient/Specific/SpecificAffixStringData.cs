/*
 * Wraps one text value in a fixed prefix and suffix for sending, and strips them again from
 * received bytes. Serialize joins Praefix, TxValue and Suffix and encodes the result. Deserialize
 * decodes, removes the prefix and suffix only where they are actually present, and stores what
 * remains in RxValue. Encode and Decode are virtual, so SpecificAffixSXData can swap code page 437
 * for SXEncoding while keeping the affix handling.
 */
using System;
using System.Linq;
using System.Text;
using Pelmeto.SXTools.Fonts;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    public class SpecificAffixStringData : ISpecificData
    {
        #region Fields

        /// <summary>
        /// All four strings start empty and their setters reject null, so the concatenation and the
        /// IndexOf calls below never see null.
        /// </summary>
        private string _txValue = "";
        private string _rxValue = "";
        private string _praefix = "";
        private string _suffix = "";

        #endregion Fields


        public SpecificAffixStringData(string id, string praefix, string suffix)
        {
            ID = id;
            Praefix = praefix;
            Suffix = suffix;
        }

        #region Properties

        public string TxValue
        {
            get
            {
                return _txValue;
            }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("TxValue");

                _txValue = value;
            }
        }

        public string RxValue
        {
            get
            {
                return _rxValue;
            }

            private set
            {
                if (value == null)
                    throw new ArgumentNullException("RxValue");

                _rxValue = value;
            }
        }

        public string Praefix
        {
            get
            {
                return _praefix;
            }

            private set
            {
                if (value == null)
                    throw new ArgumentNullException("Praefix");

                _praefix = value;
            }
        }

        public string Suffix
        {
            get
            {
                return _suffix;
            }

            private set
            {
                if (value == null)
                    throw new ArgumentNullException("Suffix");

                _suffix = value;
            }
        }

        public string ID { get; private set; }

        #endregion Properties


        #region Public

        public byte[] Serialize()
        {
            string data = Praefix + TxValue + Suffix;

            return Encode(data);
        }

        public void Deserialize(byte[] buffer)
        {
            string data = Decode(buffer);


            // expect to start with praefix
            if (data.Length >= Praefix.Length)
            {
                // Example: with prefix "<", received text "<AB>" becomes "AB>" here. Text that
                // does not start with the prefix is kept whole.
                if (data.IndexOf(Praefix) == 0)
                {
                    data = data.Substring(Praefix.Length);    // Remove praefix
                }
            }


            // expect to end with suffix
            if (data.Length >= Suffix.Length)
            {
                // The suffix is only looked for in the last Suffix.Length characters, so an
                // earlier occurrence inside the text is left in place. Continuing the example,
                // suffix ">" turns "AB>" into "AB".
                int SuffixIdx = data.Length - Suffix.Length;    // suffix start idx
                
                if (data.IndexOf(Suffix, SuffixIdx) == SuffixIdx)
                {
                    data = data.Substring(0, data.Length - Suffix.Length);   // Remove suffix
                }
            }

            RxValue = data;
        }


        /// <summary>
        /// The receiving side's Decode has to use the same encoding as this, or the prefix and
        /// suffix comparisons in Deserialize will not match.
        /// </summary>
        protected virtual byte[] Encode(string data) 
        { 
            return Encoding.GetEncoding(437).GetBytes(data); 
        }

        protected virtual string Decode(byte[] buffer) 
        { 
            return Encoding.GetEncoding(437).GetString(buffer); 
        }


        #endregion Public
    }



    /// <summary>
    /// Differs only in the byte encoding; the prefix and suffix handling is inherited unchanged.
    /// </summary>
    public class SpecificAffixSXData : SpecificAffixStringData
    {
        public SpecificAffixSXData(string id, string praefix, string suffix) : base(id, praefix, suffix) { }

        protected override byte[] Encode(string data) { return SXEncoding.GetBytes(data.ToArray()); }

        protected override string Decode(byte[] buffer) { return SXEncoding.GetString(buffer); }
    }
}
