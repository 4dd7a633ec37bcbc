/*
 * Parses received UDP bytes into a command exposed through RxCmd.
 */
namespace DispManager.Communication.UdpCmdReceiver
{
    internal interface IUdpRxCmdParser
    {
        bool Parse(byte[] rxBytes);
        UdpRxCmdEventArgs RxCmd { get; }
    }
}
