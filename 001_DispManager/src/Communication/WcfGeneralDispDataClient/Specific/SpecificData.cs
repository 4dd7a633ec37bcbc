/*
 * Carries one value of a serializable type as BinaryFormatter bytes under a fixed ID, with
 * separate staged (Tx) and received (Rx) copies. Serialize writes TxValue. Deserialize reads into
 * RxValue through the nested RxBinder, which resolves only types reachable from T's fields or
 * found in T's assembly. When reading throws SerializationException, the received value is reset
 * to default(T).
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Reflection;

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
                // Null is refused, and so is a T without SerializableAttribute. The check is made
                // on T itself, not on the runtime type of the value.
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
                // With the binder installed, every type named in the stream goes through
                // BindToType first. An unlisted type ends the read with SerializationException,
                // which the catch below handles.
                bin.Binder = new RxBinder();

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

        /// <summary>
        /// Builds its set of acceptable types once per Deserialize call, starting from T.
        /// </summary>
        private sealed class RxBinder : SerializationBinder
        {
            private readonly HashSet<Type> _allowed = new HashSet<Type>();

            public RxBinder()
            {
                Collect(typeof(T));
            }

            /// <summary>
            /// Adds the type, then recurses into its element type, its generic arguments and the
            /// declared types of all its instance fields up the base chain, skipping NonSerialized
            /// fields. A false result from HashSet.Add stops cycles. For example,
            /// List&lt;MyTestData&gt; yields the list type, MyTestData, and the field types of
            /// both, which for MyTestData are int, string and DateTime.
            /// </summary>
            private void Collect(Type type)
            {
                if (type == null || !_allowed.Add(type))
                    return;

                if (type.HasElementType)
                    Collect(type.GetElementType());

                if (type.IsGenericType)
                    foreach (Type arg in type.GetGenericArguments())
                        Collect(arg);

                for (Type t = type; t != null; t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized)
                            Collect(field.FieldType);
            }

            /// <summary>
            /// Delegates are refused first, even when they were collected or come from T's
            /// assembly. Otherwise a type passes if it was collected or lives in T's assembly.
            /// Arrays and generic types that were not collected pass when their element type, or
            /// every one of their type arguments, passes.
            /// </summary>
            private bool IsAllowed(Type type)
            {
                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;

                if (_allowed.Contains(type) || type.Assembly == typeof(T).Assembly)
                    return true;

                if (type.HasElementType)
                    return IsAllowed(type.GetElementType());

                return type.IsGenericType && type.GetGenericArguments().All(IsAllowed);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, GetType returns null for a name it cannot resolve, and
                // that case is reported the same way as a refused type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);

                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed: " + typeName);

                return type;
            }
        }
    }
}
