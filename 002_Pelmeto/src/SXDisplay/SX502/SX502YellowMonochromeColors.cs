namespace Pelmeto.SXDisplay.SX502
{
	using System;
	using System.Windows.Media;

	/// <summary>
	/// Maps red, green and orange all to yellow for the yellow single-color model; the cursor stays
	/// white. Same indexes as SX502RedMonochromeColors: red 0, green 1, orange 2, cursor 3.
	/// </summary>
	public class SX502YellowMonochromeColors : IColorPalette, ISX502ColorMapping
	{
		private static readonly Color[] _Colors = { Colors.Yellow, Colors.Yellow, Colors.Yellow, Colors.White };

		public int Red { get { return 0; } }

		public int Green { get { return 1; } }

		public int Orange { get { return 2; } }

		public int DefaultColor { get { return Red; } }

		public int ColorCount { get { return _Colors.Length; } }

		public int CursorColorIndex { get { return 3; } }

		public Color GetColor(int index)
		{
			if (index >= 0 && index < _Colors.Length)
			{
				return _Colors[index];
			}
			throw new ArgumentOutOfRangeException("index");
		}
	}
}
