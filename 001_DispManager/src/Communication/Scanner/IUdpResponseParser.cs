/*
 * Parse reports success as a bool and exposes its result through Response.
 */
namespace DispManager.Communication.Scanner
{
    internal interface IUdpResponseParser
    {
        bool Parse(byte[] response);
        UdpResponseEventArgs Response { get; }
    }
}
