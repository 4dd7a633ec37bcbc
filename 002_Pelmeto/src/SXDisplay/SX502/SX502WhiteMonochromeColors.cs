/*
 * Supplies a four-entry WPF palette for the SX502 display in which the red, green and orange
 * indices all resolve to white and the cursor resolves to a mid grey, giving a single white text
 * tone.
 */
namespace Pelmeto.SXDisplay.SX502
{
	using System;
	using System.Windows.Media;

	public class SX502WhiteMonochromeColors : IColorPalette, ISX502ColorMapping
	{
		#region Enums

		protected enum SXColor
		{
			Red,
			Green,
			Orange,
			Cursor
		}

		#endregion Enums

		#region Variables

		/// <summary>
		/// Static and shared by all instances; the static constructor fills it once.
		/// </summary>
		protected static Color[] _Colors;

		#endregion Variables

		#region Constructor

		static SX502WhiteMonochromeColors()
		{
			// One slot per enum member, so four entries at indices 0 to 3.
			_Colors = new Color[Enum.GetValues(typeof(SXColor)).Length];
			_Colors[(int)SXColor.Red] = Colors.White;
			_Colors[(int)SXColor.Green] = Colors.White;
			_Colors[(int)SXColor.Orange] = Colors.White;
			// The cursor uses grey (150, 150, 150) because the text colour is already white.
			_Colors[(int)SXColor.Cursor] = Color.FromRgb(150, 150, 150);
		}

		#endregion Constructor

		#region ISX502ColorMapping Members

		public int Red
		{
			get { return (int)SXColor.Red; }
		}

		public int Green
		{
			get { return (int)SXColor.Green; }
		}

		public int Orange
		{
			get { return (int)SXColor.Orange; }
		}

		#endregion ISX502ColorMapping Members

		#region IColorPalette Members

		/// <summary>
		/// Index 0 (Red), which renders as white here.
		/// </summary>
		public int DefaultColor
		{
			get { return (int)SXColor.Red; }
		}

		public int ColorCount
		{
			get { return _Colors.Length; }
		}

		public Color GetColor(int index)
		{
			// Accepts only 0 to 3; other indices throw ArgumentOutOfRangeException.
			if (index >= 0 && index < _Colors.Length)
			{
				return _Colors[index];
			}
			throw new ArgumentOutOfRangeException("index");
		}

		public int CursorColorIndex
		{
			get { return (int)SXColor.Cursor; }
		}
		#endregion IColorPalette Members
	}
}
