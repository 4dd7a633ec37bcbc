/*
 * Bit flags, so Flash, Invers, Cursor and Scroll can be combined with |.
 */
using System;

namespace Pelmeto.SXDisplay.SX502 
{
    [Flags]
    public enum ViewState
    {
        None = 0,
        Flash = 1,
        Invers = 2,
        Cursor = 4,
        Scroll = 8
    } 
}
