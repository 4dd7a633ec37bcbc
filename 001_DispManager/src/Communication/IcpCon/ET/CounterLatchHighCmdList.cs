/*
 * Builds the command list for one poll cycle of a digital-input module: read the counter values,
 * read the high latch states, then clear the high latches. Command ids run consecutively from
 * StartCmdId.
 */
using System;
using System.Collections.Generic;

using DispManager.Communication.IcpCon.ET.Command;

namespace DispManager.Communication.IcpCon.ET {
    internal class CounterLatchHighCmdList : ICmdListGenerator {
        private IETModule _dioModule;

        public CounterLatchHighCmdList () {
            StartCmdId = 0;
        }

        #region ICmdListGenerator implementation

        public IETModule DIOModule {
            get { return _dioModule;}
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }

                _dioModule = value;
            }
        }

        /// <summary>
        /// Each read builds a new list and recomputes MaxCmdId, so read CmdList before relying on
        /// MaxCmdId.
        /// </summary>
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
            };

            // Post-increment leaves cmdId one past the last id used, so stepping back gives the
            // last id: StartCmdId 4 yields ids 4, 5, 6 and MaxCmdId 6.
            MaxCmdId = --cmdId;
            return retList;
        }
    }
}
