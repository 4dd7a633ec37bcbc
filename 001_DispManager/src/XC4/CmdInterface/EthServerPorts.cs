namespace XC4.CmdInterface
{
    /// <summary>
    /// The TCP ports of the Ethernet module's servers (parameters TcpPortTunnel and
    /// TcpPortEthConfig), shared by all handlers.
    /// </summary>
    public class EthServerPorts
    {
        public int TcpPortTunnel { get; set; }

        public int TcpPortEthConfig { get; set; }
    }
}
