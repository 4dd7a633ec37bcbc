namespace DispManager.Communication
{
	/// <summary>
	/// Communication protocol extension for the Ethernet module of an XC4 board. A display
	/// document accepts its responses without further handling.
	/// </summary>
	internal class XC4EthComProtocolEx : ComProtocolExBase
	{
	}
}
