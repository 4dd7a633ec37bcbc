/*
 * Transfers one int under a fixed ID as the four bytes BitConverter produces, in the machine's
 * byte order. Unlike the string and generic carriers, it has no null checks, and RxValue starts at
 * 0.
 */
using Pelmeto.SXTools.Fonts;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    public class SpecificIntData : ISpecificData
    {
        #region Fields

        private int _txValue;
        private int _rxValue;

        #endregion Fields


        public SpecificIntData(string id)
        {
            ID = id;
        }


        #region Properties

        public int TxValue
        {
            get
            {
                return _txValue;
            }

            set
            {
                _txValue = value;
            }
        }

        public int RxValue
        {
            get
            {
                return _rxValue;
            }

            private set
            {
                _rxValue = value;
            }
        }

        public string ID { get; private set; }

        #endregion Properties


        #region Public

        public byte[] Serialize()
        {
            return BitConverter.GetBytes(TxValue);
        }

        public void Deserialize(byte[] buffer)
        {
             // Reads only the first four bytes. For example, 1 on a little-endian machine arrives
             // as 01 00 00 00 and decodes back to 1.
             RxValue = BitConverter.ToInt32(buffer, 0);
        }

        #endregion Public
    }
}
