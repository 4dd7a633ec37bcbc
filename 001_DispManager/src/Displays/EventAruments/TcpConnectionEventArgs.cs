/*
 * Carries the address, port and connection state of a TCP connection change to event handlers; all
 * three values are fixed when the object is built.
 */
using System;

namespace DispManager.Displays.EventAruments
{
  public class TcpConnectionEventArgs : EventArgs
  {
    public string IpAdr { get; private set; }
    public int Port { get; private set; }
    public bool Connected { get; private set; }

    public TcpConnectionEventArgs(string ipAdr, int port, bool connected)
    {
      // Only the address is checked; port and Connected are stored exactly as given.
      if (ipAdr == null)
        {
          throw new ArgumentNullException("ipAdr");
        }
      
      IpAdr = ipAdr;
      Port = port;
      Connected = connected;
    }
  }
}
