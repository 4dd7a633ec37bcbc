/*
 * Nine font choices numbered 0 to 8; the last two are user fonts of half and full height.
 */
namespace  Pelmeto.SXDisplay.SX502
{
    public enum SXFonts
    {
        Acala7 = 0,
        Acala7Ex = 1,
        Acala14C = 2,
        Acala14Ex = 3,
        Acala16 = 4,
        Acala16C = 5,
        Acala16Ex = 6,
        UserHalfHight = 7,
        UserFullHight = 8
    };
}
