using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Linq;
using Pelmeto.SXEditor.Decorations;

namespace Pelmeto.SXEditor {
	/// <summary>
	/// Helper class for text rendering purposes.
	/// </summary>
	internal class RenderInfo {

		/// <summary>
		/// Gets or sets the formatted text.
		/// </summary>
		public FormattedText Text { get; set; }

		/// <summary>
		/// Gets or sets the render point.
		/// </summary>
		public Point RenderPoint { get; set; }

		/// <summary>
		/// Gets or sets the visible text.
		/// </summary>
		/// <value>The visible text.</value>
		public SXTextRangeEx VisibleText { get; set; }

		/// <summary>
		/// Gets or sets a dictionary containing decoration instances and their corresponding rendering 
		/// information.
		/// </summary>
		public Dictionary<Decoration, List<Geometry>> GeometryDecorationScheme { get; set; }

		/// <summary>
		/// Gets or sets a dictionary containing decoration instances (derived from <see cref="ExtendableDecoration"/>) and their 
		/// corresponding rendering information.
		/// </summary>
		public Dictionary<Decoration, List<Geometry>> GeometryExtDecorations { get; set; }

	}	// RenderInfo
}	// namespace
