/*
 * Builds the SX502 correction scheme. Each read of Scheme returns a new CorrectionScheme holding
 * five corrections in a fixed order, named after whatever the static Name holds at that moment.
 */
namespace Pelmeto.SXEditor.Corrections
{
    public static class CorrectionSchemeSX502
    {
        public static string Name { get; set; }

        /// <summary>
        /// Gives Name its starting value; because Name stays settable, schemes read later carry any
        /// new name.
        /// </summary>
        static CorrectionSchemeSX502()
        {
            CorrectionSchemeSX502.Name = "SX502";            
        }

        /// <summary>
        /// A new instance per read means a caller can change the returned list without affecting
        /// later reads.
        /// </summary>
        public static CorrectionScheme Scheme
        {
            get
            {
                return new CorrectionScheme()
                {
                    Name = CorrectionSchemeSX502.Name,
                    Corrections =
                    {
                        FontCorrection(),
                        ColorCorrection(),
                        FlashCorrection(),
                        LineBreakCorrection(),
                        SXLineBreakCorrection()
                    }
                };
            }
        }

        /// <summary>
        /// Each listed string goes into RedundantStrings in the order given.
        /// </summary>
        private static Correction FontCorrection()
        {
            return new RedundantCorrection()
            {
                RedundantStrings =
                {
                    "$M1",
                    "$M2",
                    "$M3",
                    "$M4",
                    "$M8",
                    "$M7",
                    "$M9",
                    "$M6",
                    "$M5"
                }
            };
        }

        private static Correction ColorCorrection()
        {
            return new RedundantCorrection()
            {
                RedundantStrings =
                {
                    "$A1",
                    "$A0",
                    "$A2",
                    "$I1",
                    "$I0",
                    "$I2"
                }
            };
        }

        private static Correction FlashCorrection()
        {
            return new RedundantCorrection()
            {
                RedundantStrings =
                {
                    "$F1",
                    "$F0"
                }
            };
        }

        /// <summary>
        /// Uses the same two strings as SXLineBreakCorrection with the roles swapped: here $C is
        /// the prefix and the CR LF pair the prefixed string.
        /// </summary>
        private static Correction LineBreakCorrection()
        {
            return new PrefixCorrection()
            {
                Prefix = "$C",
                PrefixedString = "\r\n"
            };
        }

        /// <summary>
        /// Mirror of LineBreakCorrection, with the CR LF pair as postfix and $C as the postfixed
        /// string; it is the last of the five corrections in Scheme.
        /// </summary>
        private static Correction SXLineBreakCorrection()
        {
            return new PostfixCorrection()
            {
                Postfix = "\r\n",
                PostfixedString = "$C"
            };
        }
    }
}
