/*
 * Base for the Modbus commands. A subclass's ToArray fills _requestAdu and serializes it through
 * RequestAduToArray, and ParseResponse later checks the reply against that stored request.
 * ParseResponse reads _requestAdu, so ToArray must run first on the same instance. Subclasses that
 * read data call the base check first and parse values only when it returns true.
 */
using DispManager.Communication.Modbus;
using System;
using System.IO;
using System.Linq;

namespace DispManager.Communication.IcpCon.ET.Command
{
    internal abstract class MbCmd
    {
        #region Construcors
        public MbCmd(UInt16 transactionID)
        {
            // Unit 1 is used unless the caller sets UnitID before ToArray.
            UnitID = 0x01;
            TransactionID = transactionID;
        }
        #endregion

        #region Constants
        protected const UInt16 CoilTrue = 0xFF00; // Value for Clear counter and ClearLatch Coils
        protected const UInt16 CoilFalse = 0x0000;
        #endregion

        #region Attributes
        protected RequestADU _requestAdu;
        #endregion
        #region Properties
        public UInt16 TransactionID { get; private set; }
        public UInt16 Address { get; protected set; }
        public byte UnitID { get; set; }
        #endregion
        #region Methods
        public abstract byte[] ToArray();
        /// <summary>
        /// Returns true for a normal reply and false for a reply carrying the request's error
        /// function code. Any other code throws, as does a null reply or module.
        /// </summary>
        public virtual bool ParseResponse(ResponseADU responseAdu, IETModule module)
        {
            if (responseAdu == null)
                throw new ArgumentNullException("responseAdu");

            if(module == null)
                throw new ArgumentNullException("module");

            if (responseAdu.PDU.FunctionCode == _requestAdu.PDU.FunctionCode)
                return true;

            if (responseAdu.PDU.FunctionCode == _requestAdu.PDU.ErrFunctionCode)
                return false;

            // Should never happen or hardware is really BB
            throw new InvalidOperationException("Invalid Modbus FunctionCode");
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// Serializes the ADU built by the last ToArray into a new byte array.
        /// </summary>
        protected byte[] RequestAduToArray()
        {
            byte[] data;

            using (MemoryStream ms = new MemoryStream())
            {
                _requestAdu.Serialize(ms);
                data = ms.ToArray();
            }

            return data;
            
        }
        #endregion
    }
}
