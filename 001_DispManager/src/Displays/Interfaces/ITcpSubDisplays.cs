/*
 * Exposes a settable list of TcpConnectionInfo entries for a display.
 */
using DispManager.Components.Data;
using System.Collections.Generic;

namespace DispManager.Displays.Interfaces
{
    interface ITcpSubDisplays
    {
        List<TcpConnectionInfo> DispConnectionInfo { get; set; }
    }
}
