/*
 * Runs the same poll sequence as CounterLatchHighCmdList, with a fourth command that reads the
 * output states. Ids run from StartCmdId through StartCmdId + 3. Quantities come from the module's
 * DINb and DONb at the moment CmdList is read.
 */
using System;
using System.Collections.Generic;

using DispManager.Communication.IcpCon.ET.Command;

namespace DispManager.Communication.IcpCon.ET {
    internal class CounterLatchHighOutputCmdList : ICmdListGenerator {
        private IETModule _dioModule;

        public CounterLatchHighOutputCmdList () {
            StartCmdId = 0;
        }

        #region ICmdListGenerator implementation

        /// <summary>
        /// CmdList must not be read before a module is assigned, because the field starts out null
        /// and only the setter refuses null.
        /// </summary>
        public IETModule DIOModule {
            get { return _dioModule;}
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }

                _dioModule = value;
            }
        }

        public List<MbCmd> CmdList {
            get { return GenerateCmdList();}
        }

        public ushort StartCmdId {
            get;
            set;
        }

        public ushort MaxCmdId {
            get;
            private set;
        }
        #endregion

        private List<MbCmd> GenerateCmdList() {
            ushort cmdId = StartCmdId;

            List<MbCmd> retList = new List<MbCmd>() {
                    new ReadCounterValuesCmd(cmdId++) {Quantity = Convert.ToUInt16(DIOModule.DINb)},
                    new ReadDIHighLatchCmd(cmdId++) {Quantity = Convert.ToUInt16(DIOModule.DINb)},
                    new ClearDIHighLatchCmd(cmdId++),
                    new ReadDOCmd(cmdId++) {Quantity = Convert.ToUInt16(DIOModule.DONb)},
            };

            // With StartCmdId 4 the four commands get ids 4 to 7, cmdId ends at 8, and MaxCmdId
            // becomes 7.
            MaxCmdId = --cmdId;
            return retList;
        }
    }
}
