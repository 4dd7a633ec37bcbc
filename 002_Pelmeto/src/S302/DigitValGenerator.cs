/*
 * Turns eight integer segment flags into the bool array that S302Digit.DigitValue takes, with each
 * flag stored at its Digit7Segment index.
 */
using Pelmeto.S302;
using System;

namespace Pelmeto.S302
{
    public static class DigitValGenerator
    {
        /// <summary>
        /// Segmentorder:
        ///  _0_
        /// 5   1
        ///  _6_
        /// 4   2
        ///  _3_  .7
        ///  
        /// </summary>
        public static bool[] Digit7SegVal(int top, int rightUp, int rightDown, int bottom, int leftDown, int leftUp, int middle, int dot)
        { 
            // The array is as long as Digit7Segment has members, which is the size
            // S302Digit.DigitValue checks for; any index not assigned below stays false.
            bool[] digitValue = new bool[System.Enum.GetValues(typeof(Digit7Segment)).Length];

            // Any nonzero argument lights the segment, so 1, -1 and 255 all mean on. Each value
            // goes to its enum index, not to its parameter position.
            digitValue[(int)Digit7Segment.Bottom] = (bottom == 0) ? false : true; ;
            digitValue[(int)Digit7Segment.Dot] = (dot == 0) ? false : true;
            digitValue[(int)Digit7Segment.LeftDown] = (leftDown == 0) ? false : true; ;
            digitValue[(int)Digit7Segment.LeftUp] = (leftUp == 0) ? false : true;
            digitValue[(int)Digit7Segment.Middle] = (middle == 0) ? false : true; ;
            digitValue[(int)Digit7Segment.RightDown] = (rightDown == 0) ? false : true;
            digitValue[(int)Digit7Segment.RightUp] = (rightUp == 0) ? false : true; ;
            digitValue[(int)Digit7Segment.Top] = (top == 0) ? false : true;

            return digitValue;
        }
    }
}
