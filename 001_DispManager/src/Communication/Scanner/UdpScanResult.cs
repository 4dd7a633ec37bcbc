/*
 * Two-value outcome of a UDP scan, either Success or Error.
 */
namespace DispManager.Communication.Scanner
{
    internal enum UdpScanResult
    {
        Success,
        Error,
    }
}
