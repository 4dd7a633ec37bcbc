using System;

namespace Pelmeto.SXTools
{
    /// <summary>
    /// Contains bools like an array but uses bit operations to save space.
    /// </summary>
    public sealed class BitArray
    {
        #region Variables

        private Byte[] _byteArray;
        private int _numBits;

        #endregion /// End of Variables

        #region Constructor

        /// <summary>
        /// Bool array using bit operations for arranging.
        /// Changes bit displays into a character index like Gt$2 command.
        /// </summary>
        /// <param name="numBits">Number of bits.</param>
        public BitArray(int numBits)
        {
            // 0 bits is a module without inputs or outputs (e.g. ICP-CON 7051).
            if (numBits < 0)
            {
                throw new ArgumentOutOfRangeException("numBits", numBits.ToString(), "numBits must be >= 0");
            }

            // Bits are stored little-endian within each byte, so bit 0 is the lowest bit of byte
            // 0. 9 bits take 2 bytes.
            _numBits = numBits;
            // 1 byte stores 8 little endian bits...1111 1111 => 255
            _byteArray = new Byte[(_numBits + 7) / 8];

        }

        /// <summary>
        /// Bool array from packed bytes (bit 0 = lowest bit of byte 0); bits past numBits are dropped.
        /// </summary>
        /// <param name="values">Packed bytes, at least (numBits + 7) / 8 of them.</param>
        /// <param name="numBits">Number of bits.</param>
        public BitArray(Byte[] values, int numBits)
            : this(numBits)
        {
            if (values == null || values.Length < _byteArray.Length)
            {
                throw new ArgumentException("values must hold numBits bits", "values");
            }
            Array.Copy(values, _byteArray, _byteArray.Length);
        }


        #endregion // End of Constructor

        #region Property


        /// <summary>
        /// Indexed property for this[bit position] accessor.
        /// </summary>
        /// <param name="bitPos">Bit position.</param>
        /// <returns>True if bit value is true, otherwise false.</returns>
        public Boolean this[int bitPos]
        {
            get
            {
                if (bitPos < 0 || bitPos >= _numBits)
                {
                    throw new ArgumentOutOfRangeException("bitPos");
                }
                return ((_byteArray[bitPos / 8] & (1 << (bitPos % 8))) != 0);
            }
            set
            {
                if (bitPos < 0 || bitPos >= _numBits)
                {
                    throw new ArgumentOutOfRangeException("bitPos");
                }
                if (value)
                {
                    _byteArray[bitPos / 8] |= (Byte)(1 << (bitPos % 8));
                }
                else
                {
                    _byteArray[bitPos / 8] &= (Byte)~(1 << (bitPos % 8));
                }
            }
        }


        #endregion // End of Property 

        #region Accessor

        /// <summary>
        /// Gets an array of all bytes.
        /// </summary>
        /// <returns>Array of all bytes.</returns>
        public Byte[] ByteArray
        {
            get
            {
                // This returns the internal array itself, so callers that copy from it see any
                // later Clear or setter change.
                return _byteArray;
            }
            set
            {
                _byteArray = value;
                // Replacing the array resets NumBits to a whole number of bytes. Assigning null
                // throws here.
                _numBits = _byteArray.Length * 8;
            }
        }


        /// <summary>
        /// Gets number of bits.
        /// </summary>
        public int NumBits
        {
            get
            {
                return _numBits;
            }
            set
            {
                if (value < 0 || value > _byteArray.Length * 8)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                _numBits = value;
            }
        }


        /// <summary>
        /// Gets a byte for given byte position. Bit position = byte position * 8.
        /// </summary>
        /// <param name="bytePos">Byte position.</param>
        /// <returns>Byte value at byte position.</returns>
        public Byte GetByte(int bytePos)
        {
            if (bytePos < 0 || bytePos >= _byteArray.Length)
            {
                throw new ArgumentOutOfRangeException("bytePos");
            }
            return _byteArray[bytePos];
        }


        /// <summary>
        /// Sets the byte at given byte position. Bit position = byte position * 8.
        /// </summary>
        /// <param name="bytePos">Byte position.</param>
        /// <param name="value">Byte value.</param>
        public void SetByte(int bytePos, Byte value)
        {
            if (bytePos < 0 || bytePos >= _byteArray.Length)
            {
                throw new ArgumentOutOfRangeException("bytePos");
            }
            _byteArray[bytePos] = value;
        }


        #endregion // end of Accessor

        #region Methods

        /// <summary>
        /// Clears all bits what means setting bits to 0.
        /// </summary>
        public void Clear()
        {
            Array.Clear(_byteArray, 0, _byteArray.Length);
		}


        /// <summary>
        /// Gets the bits as a bool array of NumBits entries.
        /// </summary>
        public Boolean[] ToArray()
        {
            Boolean[] bits = new Boolean[_numBits];
            for (int i = 0; i < _numBits; i++)
            {
                bits[i] = this[i];
            }
            return bits;
        }


       #endregion // End of methods

    }
}
