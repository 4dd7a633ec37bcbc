/*
 * Holds the last known state of one DCON module at bus address 0 to 255: the input bits, the
 * output bits as read back, the output bits requested for the next write, and one counter per
 * input. Response parsers write into it through SetDataReaded, SetLatchedDataReaded and
 * SetCounterReaded, which set DataChanged whenever a stored value differs. ModuleIOHandler reads
 * copies through the Get methods while DataChanged is set and then clears the flag. The
 * active-state flags say whether a raw 1 means on, and subclasses use them to invert raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Pelmeto.SXTools;

namespace DispManager.Communication.IcpCon
{
    internal class IcpConModule
    {
        /// <summary>
        /// Only negative counts are rejected here; the per-type maximums are checked by the
        /// subclass constructors after this runs.
        /// </summary>
        public IcpConModule(int adr, int inputs, bool inputActiveState,
                int outputs, bool outputActiveState)
        {
            if (adr < 0 || adr > 0xFF)
            {
                throw new ArgumentOutOfRangeException("adr");
            }
            if (inputs < 0)
            {
                throw new ArgumentOutOfRangeException("inputs");
            }
            if (outputs < 0)
            {
                throw new ArgumentOutOfRangeException("outputs");
            }
            
            Adr = adr;
            _digitalInput = new BitArray(inputs);
            _digitalOutput = new BitArray(outputs);
            _setDigitalOutput = new BitArray(outputs);
            _inputCounter = new int[inputs];

            InputActiveState = inputActiveState;
            OutputActiveState = outputActiveState;
            DataChanged = false;
        }

        public int Adr { get; private set; }
        public int Inputs { get { return _digitalInput.NumBits; } }
        public int Outputs { get { return _digitalOutput.NumBits; } }
        public bool InputActiveState { get; private set; }
        public bool OutputActiveState { get; private set; }
        /// <summary>
        /// Input index for the next ClearInputCounter command. It must lie in 0 to Inputs-1, so a
        /// module without inputs rejects every value.
        /// </summary>
        public int DICounterToClear
        {
            get { return _diCounterToClear; }
            set
            {
                if (value < 0 || value >= Inputs)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _diCounterToClear = value;
            }
        }

        public bool DataChanged { get; set; }

        /// <summary>
        /// The base versions of this method and SetDataReaded ignore the data; each module type
        /// overrides them to decode its two-byte response.
        /// </summary>
        public virtual void SetLatchedDataReaded(byte[] data, bool selectedLatchStatus)
        {
        }

        public virtual void SetDataReaded(byte[] data)
        {
        }

        /// <summary>
        /// Stores one input's counter. The value must fit in 0 to 65535, and DataChanged is set
        /// only when it differs from the stored value.
        /// </summary>
        public void SetCounterReaded(int index, int value)
        {
            if (index<0 || index>=_inputCounter.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (value < 0 || value> 0xFFFF)
            {
                throw new ArgumentOutOfRangeException("value");
            }
            if (_inputCounter[index]!=value)
            {
                DataChanged = true;
            }
            _inputCounter[index] = value;
        }

        /// <summary>
        /// Stores the bits to write next. output is little-endian, with byte i holding bits 8i to
        /// 8i+7, and its value may not exceed 2^Outputs-1: with 4 outputs, 0x0F passes and 0x10 (16
        /// &gt; 15) throws. For active-low outputs, each byte is inverted in place in the passed
        /// array before it is stored.
        /// </summary>
        public void SetDigitalOutput(byte[] output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (output.Length != _setDigitalOutput.ByteArray.Length)
            {
                throw new ArgumentOutOfRangeException("output.Lenhth");
            }
            int digitalOutput = 0;
            for (int i = 0; i < output.Length; i++)
            {
                int digitalOutputByte = (output[i] << i * 8);
                digitalOutput += digitalOutputByte;
            }
            int maxDigitalOutput = (int)Math.Pow(2,Outputs)-1;
            if (digitalOutput > maxDigitalOutput)
            {
                throw new ArgumentOutOfRangeException("output");
            }
            if (!OutputActiveState)
            {
                for (int i = 0; i < output.Length; i++)
                {
                    output[i] = (byte)~output[i];
                }
            }
            for (int i = 0; i < output.Length; i++)
            {
                _setDigitalOutput.SetByte(i, output[i]);
            }
        }

        /// <summary>
        /// Renders the requested outputs as hex for the write command's argument, highest byte
        /// first. With 8 outputs holding 0x05 it gives "05"; with 4 outputs holding 0x05 it gives
        /// "5".
        /// </summary>
        public virtual string FormatSetDigitalOutput()
        {
            string output = "";
            for (int i = _setDigitalOutput.ByteArray.Length-1; i >= 0; i--)
            {
                if (Outputs <= 4)
                {
                    output += String.Format("{0:X1}", _setDigitalOutput.GetByte(i));
                }
                else
                {
                    output += String.Format("{0:X2}", _setDigitalOutput.GetByte(i));

                }
            }
            return output; 
        }

        public bool GetInputState(int index)
        {
            if (index>=Inputs)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return _digitalInput[index];
        }

        /// <summary>
        /// Returns a new BitArray over a copied byte array, so callers cannot change the module's
        /// inputs through it. GetOutputState and GetInputCounter copy in the same way.
        /// </summary>
        public BitArray GetInputState()
        {
            byte[] input = new byte[_digitalInput.ByteArray.Length];
            _digitalInput.ByteArray.CopyTo(input, 0);
            return new BitArray(1) { ByteArray = input, NumBits = (Inputs) };
        }

        public int GetInputCounter(int index)
        {
            if (index >= Inputs)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return _inputCounter[index];
        }

        public int[] GetInputCounter()
        {
            int[] counter = new int[_inputCounter.Length];
            _inputCounter.CopyTo(counter,0);
            return counter;
        }

        public bool GetOutputState(int index)
        {
            if (index >= Outputs)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return _digitalOutput[index];
        }

        public BitArray GetOutputState()
        {
            byte[] output = new byte[_digitalOutput.ByteArray.Length];
            _digitalOutput.ByteArray.CopyTo(output, 0);
            return new BitArray(1) { ByteArray = output, NumBits = (Outputs) };
        }

        protected BitArray _digitalInput;
        protected BitArray _digitalOutput;
        protected BitArray _setDigitalOutput;
        protected int[] _inputCounter;
        int _diCounterToClear;
    }
}
