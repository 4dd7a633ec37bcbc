namespace DispManager.Components.Data
{
    /// <summary>
    /// Address, port and connection state of a TCP sub display.
    /// </summary>
    public class TcpConnectionInfo
    {
        public TcpConnectionInfo()
        {
        }

        public TcpConnectionInfo(TcpConnectionInfo info)
        {
            IpAdr = info.IpAdr;
            Port = info.Port;
            Connected = info.Connected;
        }

        public string IpAdr { get; set; }

        public int Port { get; set; }

        public bool Connected { get; set; }

        /// <summary>
        /// Equal when address and port match; the connection state does not count.
        /// </summary>
        public override bool Equals(object obj)
        {
            TcpConnectionInfo other = obj as TcpConnectionInfo;
            return other != null && other.IpAdr == IpAdr && other.Port == Port;
        }

        public override int GetHashCode()
        {
            return (IpAdr ?? string.Empty).GetHashCode() ^ Port;
        }
    }
}
