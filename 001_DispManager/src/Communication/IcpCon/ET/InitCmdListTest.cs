/*
 * Builds a fixed setup sequence for a module. It writes counter enables, counter presets, DO
 * power-on and safe values, the DI latch enable and the host watchdog timeout, and saves the
 * values that have save commands. It then reads each setting back and ends with a reboot. Commands
 * get consecutive transaction ids from StartCmdId, and MaxCmdId holds the last one used. DIOModule
 * must be set before CmdList is read, because the list sizes come from its DINb and DONb.
 */
using DispManager.Communication.IcpCon.ET.Command;
using System;
using System.Collections.Generic;

namespace DispManager.Communication.IcpCon.ET
{
    internal class InitCmdListTest: ICmdListGenerator
    {
		#region Attributes
		private IETModule _dioModule;
		#endregion
		#region Constructors
		public InitCmdListTest()
		{
			StartCmdId = 0;
		}
        #endregion

        #region ICmdListGenerator

        public IETModule DIOModule
        {
            get
            {
                return _dioModule;
            }
            set
            {
                if (value == null)
                throw new ArgumentNullException();

                _dioModule = value;
            }
        }

        public List<MbCmd> CmdList
        {
            get
            {
                // Each read builds a new list of new command objects and updates MaxCmdId.
                return GenerateCmdList();
            }
        }
        public UInt16 StartCmdId { get; set; }
        public UInt16 MaxCmdId { get; private set; }
        #endregion
        #region Methods
        private List<MbCmd> GenerateCmdList()
        {
            UInt16 id = StartCmdId;

            List<MbCmd> list = new List<MbCmd>();

            //Counter Enable
            bool[] values = new bool[DIOModule.DINb];
            for (int i = 0; i < values.Length; i++)
                values[i] = true;

		    list.Add(new SetCounterEnableCmd(id++) {Enable = values});

            //Counter Preset
            UInt32[] counterValues = new UInt32[DIOModule.DINb];
            for (int i = 0; i < counterValues.Length; i++)
                counterValues[i] = (UInt32)(80000 + i * 100);

            list.Add(new SetCounterPresetCmd(id++) { PresetValues = counterValues});
           
            //Save Counter Preset
            list.Add(new SaveCounterPresetCmd(id++));

            //DO Power On Value
            values = new bool[DIOModule.DONb];
            for (int i = 0; i < values.Length; i++)
                values[i] = true;

            list.Add(new SetDOPowerOnCmd(id++) { Enable = values});

            //Save DO Power On values
            list.Add(new SaveDOPowerOnCmd(id++));

            //DO Safe Value
            values = new bool[DIOModule.DONb];
            for (int i = 0; i < values.Length; i++)
                values[i] = i % 2 == 0;

            list.Add(new SetDOSafeValueCmd(id++) { Enable = values });

            //Save DO Safe values
            list.Add(new SaveDOSafeValueCmd(id++));

            //Enable DI Latch
            list.Add(new SetEnableDILatchCmd(id++) { Enable = true });

            //Host watchdog timeout
            list.Add(new SetHostWatchDogCmd(id++) { Timeout = 10 });

            //Read Counter Enable
            list.Add(new ReadCounterEnableCmd(id++) { Quantity = Convert.ToUInt16(DIOModule.DINb) });

            //Read Counter Preset
            list.Add(new ReadCounterPresetCmd(id++) { Quantity = Convert.ToUInt16(DIOModule.DINb) });

            //Read DO power On
            list.Add(new ReadDOPowerOnCmd(id++) { Quantity = Convert.ToUInt16(DIOModule.DONb) });

            //Read DO Safe
            list.Add(new ReadDOSafeValueCmd(id++) { Quantity = Convert.ToUInt16(DIOModule.DONb) });

            //Read DI Latch Enable
            list.Add(new ReadEnableDILatchCmd(id++));

            //Read Host watchdog timeout
            list.Add(new ReadHostWatchDogCmd(id++));

            //Reboot
            list.Add(new RebootCmd(id++));

            // The last id++ in the list leaves id one past the last id given, and the decrement
            // corrects that. With StartCmdId 0, the 16 commands use ids 0 to 15 and MaxCmdId is
            // 15.
            MaxCmdId = --id;
            return list;
        }

        #endregion
    }
}
