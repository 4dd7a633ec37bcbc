using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    public class SpecificData<T> : ISpecificData
    {

        #region Fields

        private T _txValue;
        private T _rxValue;

        #endregion Fields


        public SpecificData(string id)
        {
            ID = id;
        }


        #region Properties

        public T TxValue
        {
            get
            {
                return _txValue;
            }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("TxValue");

                if (!Attribute.IsDefined(typeof(T), typeof(SerializableAttribute)))
                    throw new ArgumentException("Type not serializable! Set SerializableAttribute");

                _txValue = value;
            }
        }

        public T RxValue
        {
            get
            {
                return _rxValue;
            }

            private set
            {
                if (value == null)
                    throw new ArgumentNullException("RxValue");

                if (!Attribute.IsDefined(typeof(T), typeof(SerializableAttribute)))
                    throw new ArgumentException("Type not serializable! Set SerializableAttribute");

                _rxValue = value;
            }
        }

        public string ID { get; private set; }

        #endregion Properties


        #region Public

        public byte[] Serialize()
        {
            byte[] buffer;

            using (MemoryStream mem = new MemoryStream())
            {
                BinaryFormatter bin = new BinaryFormatter();

                bin.Serialize(mem, TxValue);

                buffer = mem.ToArray();
            }

            return buffer;
        }

        public void Deserialize(byte[] buffer)
        {
            using (MemoryStream mem = new MemoryStream(buffer))
            {
                mem.Position = 0;

                BinaryFormatter bin = new BinaryFormatter();

                try
                {
                    RxValue = (T)bin.Deserialize(mem);

                }
                catch (SerializationException)
                {
                    // Restore default
                    _rxValue = default(T);
                }
            }
        }

        #endregion Public
    }
}
