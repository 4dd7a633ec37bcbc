/*
 * Holds command string constants; setBrightness is the shared command prefix followed by L.
 */
namespace Pelmeto.SevenSegmentDisp
{
	public static class S302Cmd
	{
		public const string command = "\x24";
		public const string setBrightness = command + "L";
	}
}
