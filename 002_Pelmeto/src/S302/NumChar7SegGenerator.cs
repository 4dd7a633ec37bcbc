/*
 * Turns a one- or two-character display string into an eight-flag pattern for a seven-segment
 * digit, and also supplies eight single-flag test patterns. ToDigitValue validates the string
 * first. EncodeNumChar then picks a prebuilt pattern field by the first character and, for a
 * two-character input, merges in the dot pattern. All patterns are built once per instance through
 * DigitValGenerator.Digit7SegVal from eight 0/1 arguments.
 */
using System;

namespace Pelmeto.S302
{
    class NumChar7SegGenerator : INumCharGenerator
    {
        /// <summary>
        /// Flags are given in a fixed position order. Only VAL_DOT sets the eighth position and
        /// only VAL_MINUS sets just the seventh, so digit patterns leave the eighth at 0 and the
        /// dot is added separately.
        /// </summary>
        private readonly bool[] VAL_0 = DigitValGenerator.Digit7SegVal(1, 1, 1, 1, 1, 1, 0, 0);
        private readonly bool[] VAL_1 = DigitValGenerator.Digit7SegVal(0, 1, 1, 0, 0, 0, 0, 0);
        private readonly bool[] VAL_2 = DigitValGenerator.Digit7SegVal(1, 1, 0, 1, 1, 0, 1, 0);
        private readonly bool[] VAL_3 = DigitValGenerator.Digit7SegVal(1, 1, 1, 1, 0, 0, 1, 0);
        private readonly bool[] VAL_4 = DigitValGenerator.Digit7SegVal(0, 1, 1, 0, 0, 1, 1, 0);
        private readonly bool[] VAL_5 = DigitValGenerator.Digit7SegVal(1, 0, 1, 1, 0, 1, 1, 0);
        private readonly bool[] VAL_6 = DigitValGenerator.Digit7SegVal(1, 0, 1, 1, 1, 1, 1, 0);
        private readonly bool[] VAL_7 = DigitValGenerator.Digit7SegVal(1, 1, 1, 0, 0, 0, 0, 0);
        private readonly bool[] VAL_8 = DigitValGenerator.Digit7SegVal(1, 1, 1, 1, 1, 1, 1, 0);
        private readonly bool[] VAL_9 = DigitValGenerator.Digit7SegVal(1, 1, 1, 1, 0, 1, 1, 0);
        private readonly bool[] VAL_MINUS = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 0, 0, 1, 0);
        private readonly bool[] VAL_DOT = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 0, 0, 0, 1);
        /// <summary>
        /// Used for any first character that is not a digit, '-' or '.', so such characters light
        /// nothing rather than failing.
        /// </summary>
        private readonly bool[] VAL_BLANK = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 0, 0, 0, 0);

        /// <summary>
        /// The constructor fills entry i so it sets only the flag at position i, letting a caller
        /// step through the eight positions one at a time.
        /// </summary>
        private readonly bool[][] TEST_PATTERN = new bool[8][];


        public NumChar7SegGenerator()
        {
            TEST_PATTERN[0] = DigitValGenerator.Digit7SegVal(1, 0, 0, 0, 0, 0, 0, 0);
            TEST_PATTERN[1] = DigitValGenerator.Digit7SegVal(0, 1, 0, 0, 0, 0, 0, 0);
            TEST_PATTERN[2] = DigitValGenerator.Digit7SegVal(0, 0, 1, 0, 0, 0, 0, 0);
            TEST_PATTERN[3] = DigitValGenerator.Digit7SegVal(0, 0, 0, 1, 0, 0, 0, 0);
            TEST_PATTERN[4] = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 1, 0, 0, 0);
            TEST_PATTERN[5] = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 0, 1, 0, 0);
            TEST_PATTERN[6] = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 0, 0, 1, 0);
            TEST_PATTERN[7] = DigitValGenerator.Digit7SegVal(0, 0, 0, 0, 0, 0, 0, 1);
        }

        #region INumCharGenerator Members

        public bool[] ToDigitValue(string numChar)
        {
            ValidateNumChar(numChar);
            return this.EncodeNumChar(numChar);
        }

        public int TestPatternCount 
        {
            get
            { return TEST_PATTERN.Length; }
        }

        /// <summary>
        /// The index must lie in 0 to TestPatternCount - 1; any other value throws instead of
        /// wrapping.
        /// </summary>
        public bool[] TestPattern(int index)
        {
            if(index<0 || index>=TEST_PATTERN.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return TEST_PATTERN[index];
        }

        #endregion

        /// <summary>
        /// Only the length and the second character are checked. Null throws, more than two
        /// characters throws, and a two-character string must end in '.', so "12" is refused while
        /// "1." and "x." pass.
        /// </summary>
        private void ValidateNumChar(string numChar)
        {
            if(numChar == null)
            {
                throw new ArgumentNullException("numChar");
            }
            if(numChar.Length > 2)
            {
                throw new ArgumentOutOfRangeException("numChar.Length");
            }

            if(numChar.Length == 2 
                && numChar[1] != '.')
            {
                throw new ArgumentOutOfRangeException("numChar");
            }
        }

        private bool[] EncodeNumChar(String numChar)
        {
            bool[] val = null;
            switch(numChar[0])
            {
                case '0':
                    val = VAL_0;
                break;
                case '1':
                    val = VAL_1;
                break;
                case '2':
                    val = VAL_2;
                break;
                case '3':
                    val = VAL_3;
                break;
                case '4':
                    val = VAL_4;
                break;
                case '5':
                    val = VAL_5;
                break;
                case '6':
                    val = VAL_6;
                break;
                case '7':
                    val = VAL_7;
                break;
                case '8':
                    val = VAL_8;
                break;
                case '9':
                    val = VAL_9;
                break;
                case '-':
                    val = VAL_MINUS;
                break;
                case '.':
                    val = VAL_DOT;
                break;
                default:
                    val = VAL_BLANK;
                break;
            }

            // After validation the second character can only be '.', so the dot flags are ORed in.
            // Cloning first keeps the shared field unchanged; "3." gives VAL_3 with the eighth
            // flag set, and ".." gives VAL_DOT again.
            if(numChar.Length > 1)
            {
                val = (bool[])val.Clone();
                for(int i = 0; i<VAL_DOT.Length; i++)
                {
                    val[i] |= VAL_DOT[i];
                }
            }

            return val;
        }

    }
}
