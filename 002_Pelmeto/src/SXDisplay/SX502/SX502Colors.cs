/*
 * Defines a fixed four-entry color palette shared by all instances: red, lime green, an orange
 * built from RGB 255/200/0, and white for the cursor. The properties hand out palette indices
 * rather than colors, and GetColor turns an index back into a Color.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Pelmeto.SXDisplay.SX502
	{
	public class SX502Colors : IColorPalette, ISX502ColorMapping
		{
		//-------------------------------------------------
		//--- public constants ----------------------------
		//-------------------------------------------------
		protected	enum SXColor				{ Red, Green, Orange, Cursor }
		//-------------------------------------------------
		//--- Private member variables -------------------
		//-------------------------------------------------
		protected static Color[ ] _Colors;
		//-------------------------------------------------
		//--- Constructor/Destructor ------------------
		//-------------------------------------------------
		static SX502Colors()
			{
			// Array length follows the enum's member count, so an added member gets a slot that
			// holds the default Color until assigned below.
			_Colors = new Color[System.Enum.GetValues(typeof(SX502Colors.SXColor)).Length];

			_Colors[(int)SX502Colors.SXColor.Red]		= Colors.Red;
			_Colors[(int)SX502Colors.SXColor.Green]		= Colors.LimeGreen;
			_Colors[(int)SX502Colors.SXColor.Orange]	= Color.FromRgb(255, 200, 0);
			_Colors[(int)SX502Colors.SXColor.Cursor]	= Colors.White;
			}
		//-------------------------------------------------
		public SX502Colors()
			{
			}
		//-------------------------------------------------
		//--- public properties ---------------------------
		//-------------------------------------------------
		public int Red				{ get { return (int)SXColor.Red; } }
		public int Green			{ get { return (int)SXColor.Green; } }
		public int Orange			{ get { return (int)SXColor.Orange; } }
		/// <summary>
		/// Includes the cursor slot, giving 4.
		/// </summary>
		public int ColorCount		{ get { return _Colors.Length; } }
		//-------------------------------------------------
		//--- public functions ----------------------------
		//-------------------------------------------------
		public Color GetColor(int index)
			{
			// Valid indices run from 0 to ColorCount - 1; anything else throws
			// ArgumentOutOfRangeException.
			if (index >= 0 && index < _Colors.Length)
				return _Colors[index];
			throw new ArgumentOutOfRangeException("index");
			}
		//-------------------------------------------------
		//--- Params for SX502 display class
		public int CursorColorIndex	{ get { return (int)SXColor.Cursor; } }
		//-------------------------------------------------
		}
	//-------------------------------------------------
	}
