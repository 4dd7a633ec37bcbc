/*
 * Builds a relay command string by concatenating one "$Q" block per relay. Each block is the
 * relay's letter followed by 1 for on or 0 for off.
 */
using System;
using System.Linq;
using System.Text;

namespace DispManager.Components.RelayModule {
    class RelayCmdBuilder {
        private const string RELAY_CMD="$Q";
        static private string[] RELAY = new string[] { "A", "B", "C", "D", "E", "F", "G", "H" };
        private const string ON ="1";
        private const string OFF="0";

        public RelayCmdBuilder() {

        }
        /// <summary>
        /// For example, index {0, 2} with state {true} gives "$QA1$QC0": a state missing for an
        /// index counts as off. An index outside 0 to 7 throws, and nothing is returned. A null
        /// array throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetCmd(int[] index, bool[] state) {
            if (index==null)
                throw new ArgumentOutOfRangeException("index");

            if (state==null)
                throw new ArgumentOutOfRangeException("state");

            StringBuilder cmd=new StringBuilder();

            for (int i=0;i<index.Length;i++) {
                if (index[i]>=RELAY.Length||index[i]<0)
                    throw new ArgumentOutOfRangeException("index");

                cmd.Append(RELAY_CMD);
                cmd.Append(RELAY[index[i]]);

                string onOff=i<state.Length ? (state[i] ? ON : OFF) : OFF;

                cmd.Append(onOff);
            }


            return cmd.ToString();
        }
    }
}
