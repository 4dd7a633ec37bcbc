/*
 * Holds a command string and a colon-flash flag; the display and the character generator are
 * passed in through write-only setters.
 */
using System;

namespace Pelmeto.S302
{
    public interface INumCtrlUnit: IDisposable
    {
        string Command 
        {
            get;
            set;
        }

        bool FlashColon
        {
            get;
            set;
        }

        INumDisplay NumDisplay
        {
            set;
        }

        INumCharGenerator NumCharGenerator
        {
            set;
        }
    }
}
