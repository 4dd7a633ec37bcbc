/*
 * Builds the start-up command list: enable the counter on every input, enable input latching, then
 * read both settings back. Ids run consecutively from StartCmdId. ETDIOHandler starts its poll ids
 * at this list's StartCmdId plus its count, which is 4 by default.
 */
using System;
using System.Collections.Generic;

using DispManager.Communication.IcpCon.ET.Command;

namespace DispManager.Communication.IcpCon.ET {
    internal class InitCmdListDefault : ICmdListGenerator {
        private IETModule _dioModule;

        public InitCmdListDefault () {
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

        public List<MbCmd> CmdList {
            get{ return GenerateCmdList();}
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

            // One flag per input, all true, so the enable command covers every counter the module
            // has; with DINb 0 the array is empty.
            var enableCounterStates = new bool[DIOModule.DINb];
            for (var i = 0; i < enableCounterStates.Length; i++) {
                enableCounterStates [i] = true;
            }

            List<MbCmd> retList = new List<MbCmd>() {
                new SetCounterEnableCmd(cmdId++) {Enable = enableCounterStates},
                new SetEnableDILatchCmd(cmdId++) {Enable = true},
                new ReadCounterEnableCmd(cmdId++) {Quantity = Convert.ToUInt16(DIOModule.DINb)},
                new ReadEnableDILatchCmd(cmdId++),
            };

            // With StartCmdId 0 the four commands get ids 0 to 3, and MaxCmdId becomes 3.
            MaxCmdId = --cmdId;
            return retList;
        }
    }
}
