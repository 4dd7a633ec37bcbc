/*
 * A WPF TextBox that hides its own background and glyphs and paints the text itself in OnRender,
 * with highlight shapes and foreground colours taken from a DecorationScheme and from an external
 * decoration list. Each text change recomputes every decoration's ranges over the whole text and
 * invalidates the control. Rendering covers only the visible lines, and the last good render is
 * kept in _renderInfo so it can be replayed while layout is not ready. When that happens, a
 * one-shot 10 ms timer asks for another render. The insert and toggle helpers set _fireTextUpdated
 * to false so the Text assignments inside them do not raise TextUpdated; they then run the
 * corrections and raise TextUpdated once, which resets the flag. Caret keys and Enter are rebound
 * to handlers here that step over "\r\n" pairs and raise CaretMoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Pelmeto.SXEditor.Decorations;
using Pelmeto.SXEditor.Corrections;
using System.ComponentModel;
using System.Windows.Threading;
using System.Globalization;

namespace Pelmeto.SXEditor
{
	/// <summary>
	/// Interaktionslogik für SXEditEx.xaml
	/// </summary>
	public partial class SXEditEx : TextBox, IDisposable
	{
		/// <summary>
		/// Brush that fills the whole control in both render paths, because the base Background is
		/// made transparent. AffectsRender makes a change repaint the control.
		/// </summary>
		public static DependencyProperty MyBackgroundProperty =
		   DependencyProperty.Register("MyBackground", typeof(Brush), typeof(SXEditEx),
					new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White),
							FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Default colour of the FormattedText that OnRender builds; ranges of ForegroundText
		/// decorations paint over it.
		/// </summary>
		public static DependencyProperty MyForegroundProperty =
			DependencyProperty.Register("MyForeground", typeof(Brush), typeof(SXEditEx),
			   new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Black),
					  FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Changing this runs OnDecorationSchemeChanged. As with any WPF metadata default, the
		/// single DecorationScheme instance created here is shared by every SXEditEx that does not
		/// set its own.
		/// </summary>
		public static DependencyProperty DecorationSchemeProperty =
			DependencyProperty.Register("DecorationScheme", typeof(DecorationScheme), typeof(SXEditEx),
				new FrameworkPropertyMetadata(new DecorationScheme(), OnDecorationSchemeChanged));

		/// <summary>
		/// Last successful render: formatted text, visible range, both geometry dictionaries and
		/// render point. RenderLastRuntime replays it, and GetRenderPoint falls back to its point.
		/// </summary>
		private RenderInfo _renderInfo = new RenderInfo();
		/// <summary>
		/// Built again on every RenderRuntime; HighlightTextGeometry and ColorText read and change
		/// it, so they must run after it is assigned and wrapped.
		/// </summary>
		private FormattedText _formattedText;
		/// <summary>
		/// One-shot retry timer. It is enabled when layout data is not yet usable and disables
		/// itself on Tick. Dispose sets it to null, which is why every use checks for null.
		/// </summary>
		private DispatcherTimer _renderTimer;
		/// <summary>
		/// True from preview left-button down to up; only selection changes during that span raise
		/// CaretMoved from OnSelectionChanged.
		/// </summary>
		private bool _mouseLeftBtnDown;
		/// <summary>
		/// When false, OnTextChanged does not raise TextUpdated. OnTextUpdated sets it back to
		/// true, so each editing method that clears it ends by calling OnTextUpdated or by setting
		/// it itself.
		/// </summary>
		private bool _fireTextUpdated = true;
		private bool _disposed = false;
		/// <summary>
		/// Decorations supplied from outside. They are drawn and coloured after the scheme's
		/// decorations, so their highlights lie on top and their colours win where ranges overlap.
		/// </summary>
		private List<Decoration> _extDecorations = new List<Decoration>();
		public event CaretMovedEventHandler CaretMoved;
		public event TextUpdatedEventHandler TextUpdated;

		[Bindable(true)]
		public Brush MyBackground
		{
			get { return (Brush)GetValue(MyBackgroundProperty); }
			set { SetValue(MyBackgroundProperty, value); }
		}

		[Bindable(true)]
		public Brush MyForeground
		{
			get { return (Brush)GetValue(MyForegroundProperty); }
			set { SetValue(MyForegroundProperty, value); }
		}

		public DecorationScheme DecorationScheme
		{
			get { return (DecorationScheme)GetValue(DecorationSchemeProperty); }
			set { SetValue(DecorationSchemeProperty, value); }
		}

		public List<Decoration> ExtDecorations
		{
			get { return _extDecorations; }
			set
			{
				// Null is rejected because UpdateDecorations and HighlightTextGeometry iterate the
				// list without a null check. A newly assigned list gets its ranges only at the
				// next text or scheme change.
				if (value == null) throw new ArgumentOutOfRangeException();
				_extDecorations = value;
			}
		}

		/// <summary>
		/// Marker that Enter inserts before each "\r\n". An empty string means no marker and turns
		/// MoveCaretBehindEndOfLine into a no-op.
		/// </summary>
		public string EndOfLine { get; set; }

		public CorrectionScheme CorrectionScheme { get; set; }

		public SXEditEx()
		{
			// Transparent base brushes leave only what OnRender paints visible as text.
			this.Background = new SolidColorBrush(Colors.Transparent);
			this.Foreground = new SolidColorBrush(Colors.Transparent);

			this.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.TextWrapping = TextWrapping.Wrap;
			this.AcceptsReturn = true;
			this.EndOfLine = "";
			this.CorrectionScheme = new CorrectionScheme();

			// Created disabled; OnRender and GetRenderPoint enable it when they need another pass.
			_renderTimer = new DispatcherTimer();
			_renderTimer.IsEnabled = false;
			_renderTimer.Interval = TimeSpan.FromMilliseconds(10);
			_renderTimer.Tick += new EventHandler(_renderTimer_Tick);

			InitializeComponent();

			// Runs after InitializeComponent so the key bindings are added to the fully
			// constructed control.
			this.OverrideEditCommands();
		}

		/// <summary>
		/// The finalizer does nothing; cleanup happens only through Dispose.
		/// </summary>
		~SXEditEx()
		{
		}

		void _renderTimer_Tick(object sender, EventArgs e)
		{
			// Disabling first makes each enabling produce exactly one extra render.
			if (_renderTimer != null) _renderTimer.IsEnabled = false;
			InvalidateVisual();
		}

		public void InsertText(string text, bool removeSelection)
		{
			// The automatic TextUpdated is suppressed because Text is assigned here and again in
			// UpdateCorrections; a single event is raised at the end instead.
			if (text == null) throw new ArgumentNullException("text");

			_fireTextUpdated = false;
			this.AdjustInsertPosition(AdjustInsertion.Exclude);

			// The target caret is computed before Text is assigned, because assigning Text moves
			// the caret. For example, with Text "abcd", caret 2 and no selection, inserting "XY"
			// gives "abXYcd" with caret 4.
			int caretIndex = this.CaretIndex + text.Length;
			string temp;
			if (removeSelection == true)
				temp = this.Text.Remove(this.SelectionStart, this.SelectionLength);
			else
				temp = this.Text;
			this.Text = temp.Insert(this.SelectionStart, text);
			this.CaretIndex = caretIndex;

			UpdateCorrections();

			this.OnTextUpdated();
		}

		public void InsertTextPair(string text1, string text2)
		{
			// Inserts text1 at the selection start, and text2 after the selected text only when
			// something is selected. With "hello" fully selected, "<b>" and "</b>" give
			// "<b>hello</b>": text2 goes at 0 + 5 + 3 = 8, the end of "<b>hello".
			if (text1 == null || text2 == null) throw new ArgumentNullException("text1, text2");

			_fireTextUpdated = false;
			this.AdjustInsertPosition(AdjustInsertion.Exclude);

			int caretIndex = this.CaretIndex;
			string text = this.Text.Insert(this.SelectionStart, text1);
			if (this.SelectionLength > 0)
				text = text.Insert(this.SelectionStart + this.SelectionLength + text1.Length, text2);
			this.Text = text;
			// The caret goes back to its previous index, so the inserted text does not carry it
			// forward.
			this.CaretIndex = caretIndex;

			UpdateCorrections();

			this.OnTextUpdated();
		}

		public void ToggleTextPair(string text1, string text2)
		{
			// Include first widens the selection over decoration ranges at its edges. Both markers
			// must lie wholly inside the selection to be found. If both are found, every
			// occurrence of each is removed. If neither is found, the selection is wrapped. If
			// only one is found, nothing changes.
			if (text1 == null || text2 == null) throw new ArgumentNullException("text1, text2");

			_fireTextUpdated = false;
			this.AdjustInsertPosition(AdjustInsertion.Include);

			int caretIndex = this.CaretIndex;
			int index1 = this.Text.IndexOf(text1, this.SelectionStart, this.SelectionLength);
			int index2 = this.Text.IndexOf(text2, this.SelectionStart, this.SelectionLength);

			int selStart = this.SelectionStart;
			int selLength = this.SelectionLength;
			if ((index1 >= 0) && (index2 >= 0))
			{
				// For example, "<b>hi</b>" selected from 0 with length 9: removing "<b>" leaves
				// "hi</b>" with length 6, then removing "</b>" leaves "hi" with length 2.
				string text = RemoveFromSelection(this.Text, text1, selStart, ref selLength);
				text = RemoveFromSelection(text, text2, selStart, ref selLength);
				this.Text = text;
				this.CaretIndex = caretIndex;

				this.OnTextUpdated();
			}
			else if ((index1 < 0) && (index2 < 0))
			{
				string text = this.Text.Insert(selStart, text1);
				// selLength grows by text1's length so text2 lands after the shifted selection:
				// "hi" at 0 becomes "<b>hi" with length 5, then "<b>hi</b>".
				selLength = selLength + text1.Length;
				text = text.Insert(selStart + selLength, text2);
				this.Text = text;
				this.CaretIndex = caretIndex;

				UpdateCorrections();

				this.OnTextUpdated();
			}

			// Reset here because the case where only one marker is found reaches this point
			// without calling OnTextUpdated.
			_fireTextUpdated = true;
		}

		public void ToggleLineText(string text)
		{
			// Works on the caret's whole line. If text occurs anywhere in the line, every
			// occurrence inside the line is removed; otherwise text is inserted at the caret. The
			// caret is put back at its old index in both cases.
			if (text == null) throw new ArgumentNullException("text");

			_fireTextUpdated = false;
			this.AdjustInsertPosition(AdjustInsertion.Include);

			int caretIndex = this.CaretIndex;
			int lineInd = this.GetLineIndexFromCharacterIndex(this.CaretIndex);
			int chInd = this.GetCharacterIndexFromLineIndex(lineInd);
			int length = this.GetLineLength(lineInd);

			if (this.Text.IndexOf(text, chInd, length) >= 0)
			{
				this.Text = RemoveFromSelection(this.Text, text, chInd, ref length);
				this.CaretIndex = caretIndex;
			}
			else
			{
				this.Text = this.Text.Insert(this.CaretIndex, text);
				this.CaretIndex = caretIndex;
			}

			UpdateCorrections();
			this.OnTextUpdated();
		}

		public void AdjustSelection()
		{
			// Public way to pull the selection or caret out of decoration ranges, the same step
			// OnKeyDown applies.
			this.AdjustInsertPosition(AdjustInsertion.Exclude);
		}

		#region override TextBox
		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			// Runs for every Text change, whether typed or assigned. Decoration ranges are rebuilt
			// from the full text before the repaint.
			base.OnTextChanged(e);

			if (_fireTextUpdated == true)
				OnTextUpdated();

			UpdateDecorations();
			InvalidateVisual();
		}

		protected override void OnSelectionChanged(RoutedEventArgs e)
		{
			base.OnSelectionChanged(e);

			// Keyboard moves raise CaretMoved from their own command handlers, so here it is
			// raised only for mouse-driven changes.
			if (this._mouseLeftBtnDown == true)
				this.OnCaretMoved();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (this.Template != null)
			{
				// The drawn text depends on which lines are visible, so scrolling the template's
				// content host must trigger a repaint.
				ScrollViewer sv = this.Template.FindName("PART_ContentHost", this) as ScrollViewer;
				if (sv != null)
					sv.ScrollChanged += new ScrollChangedEventHandler(scrollViewer_ScrollChanged);
			}
		}

		private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			InvalidateVisual();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			// In the designer, the whole text is rendered without any visible-line calculation.
			if (DesignerProperties.GetIsInDesignMode(this) == true)
			{
				this.RenderRuntime(drawingContext, new SXTextRangeEx(this.Text, 0, this.Text.Length));
				return;
			}

			// A LineCount of 0 means layout is not available yet. The previous frame is redrawn
			// and the timer requests another pass.
			if (this.LineCount != 0)
			{
				SXTextRangeEx visibleText = this.GetVisibleText();
				this.RenderRuntime(drawingContext, visibleText);
			}
			else
			{
				this.RenderLastRuntime(drawingContext);
				if (_renderTimer != null) _renderTimer.IsEnabled = true;
			}
		}
		#endregion

		#region private methods SXEditEx

		/// protected methods -----------------------------------

		protected void RenderRuntime(DrawingContext drawingContext, SXTextRangeEx visibleText)
		{
			// The clip keeps the painted text and highlights inside the control's bounds.
			drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight)));
			drawingContext.DrawRectangle(this.MyBackground, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

			// With empty text only the background is painted, and _renderInfo keeps the previous
			// frame's data.
			if (this.Text == "") return;

			// Screen position of the first visible character; the formatted text and all
			// geometries are placed relative to it.
			Point renderPoint = GetRenderPoint(visibleText);

			// Only the visible substring is formatted, so decoration ranges, which count from the
			// start of the whole text, are shifted by visibleText.Start in ColorText and
			// HighlightTextGeometry.
			this._formattedText = this.GetFormattedText(visibleText.Text);

			this.ApplyTextWrapping(this._formattedText);

			// Highlight shapes are drawn before the glyphs so the text lies on top. Scheme
			// decorations come first and external ones are drawn over them.
			Dictionary<Decoration, List<Geometry>> geometryDs = this.HighlightTextGeometry(visibleText, this.DecorationScheme.Decorations);
			this.DrawGeometry(drawingContext, geometryDs, renderPoint);

			Dictionary<Decoration, List<Geometry>> geometryEx = this.HighlightTextGeometry(visibleText, this.ExtDecorations);
			this.DrawGeometry(drawingContext, geometryEx, renderPoint);

			this.ColorText(visibleText, this.DecorationScheme.Decorations);
			this.ColorText(visibleText, this.ExtDecorations);

			drawingContext.DrawText(this._formattedText, renderPoint);
			drawingContext.Pop();

			// Saved so RenderLastRuntime can repaint this frame without layout information.
			this._renderInfo.Text = this._formattedText;
			this._renderInfo.VisibleText = visibleText;
			this._renderInfo.GeometryDecorationScheme = geometryDs;
			this._renderInfo.GeometryExtDecorations = geometryEx;
		}

		protected void RenderLastRuntime(DrawingContext drawingContext)
		{
			// Replays the stored text and geometries at the stored point without any layout
			// queries, for frames when LineCount is 0.
			drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight)));
			drawingContext.DrawRectangle(this.MyBackground, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

			this.DrawGeometry(drawingContext, this._renderInfo.GeometryDecorationScheme, this._renderInfo.RenderPoint);
			this.DrawGeometry(drawingContext, this._renderInfo.GeometryExtDecorations, this._renderInfo.RenderPoint);

			drawingContext.DrawText(this._renderInfo.Text, this._renderInfo.RenderPoint);
			drawingContext.Pop();
		}

		// helper functions -----------------------------------
		private void DrawGeometry(DrawingContext drawingContext, Dictionary<Decoration, List<Geometry>> geometryDictionary, Point renderPoint)
		{
			// Geometries are built at the origin. Each draw replaces their Transform with a shift
			// to the render point, so stored geometries can be replayed at a new point.
			List<Geometry> geometries;
			foreach (Decoration decoration in geometryDictionary.Keys)
			{
				geometries = geometryDictionary[decoration];
				foreach (Geometry geometry in geometries)
				{
					geometry.Transform = new TranslateTransform(renderPoint.X, renderPoint.Y);
					drawingContext.DrawGeometry(decoration.Brush, null, geometry);
				}
			}
		}

		private FormattedText GetFormattedText(string text)
		{
			// Uses a fixed en-us culture, left-to-right flow, only the font family (default weight
			// and style), FontSize and MyForeground. Trimming None prevents ellipses at the wrap
			// width.
			return new FormattedText(
				text,
				CultureInfo.GetCultureInfo("en-us"),
				FlowDirection.LeftToRight,
				new Typeface(this.FontFamily.Source),
				this.FontSize,
				this.MyForeground) { Trimming = TextTrimming.None };
		}

		private void ApplyTextWrapping(FormattedText formattedText)
		{
			// Makes the formatted text break lines like the TextBox does. Wrap uses the viewport
			// width, WrapWithOverflow uses one measured width per visible line, and NoWrap leaves
			// the width unbounded.
			switch (this.TextWrapping)
			{
				case TextWrapping.NoWrap:
					break;
				case TextWrapping.Wrap:
					formattedText.MaxTextWidth = ViewportWidth;
					break;
				case TextWrapping.WrapWithOverflow:
					formattedText.SetMaxTextWidths(this.VisibleLineWidths());
					break;
				default:
					break;
			}
		}

		private SXTextRangeEx GetVisibleText()
		{
			// Returns whole lines from the first to the last visible one. For lines "ab\r\n"
			// (start 0, length 4) and "cd" (start 4, length 2), end is 4 + 2 - 1 = 5 and length is
			// 6, giving "ab\r\ncd". Any exception from the layout queries or Substring gives an
			// empty range instead.
			if (this.Text == "") return new SXTextRangeEx("", 0, 0);

			string visibleText = "";
			try
			{
				int firstVisibleLine = this.GetFirstVisibleLineIndex();
				int lastVisibleLine = this.GetLastVisibleLineIndex();

				int start = (this.LineCount == 0) ? 0 : this.GetCharacterIndexFromLineIndex(firstVisibleLine);
				int end = (this.LineCount == 0) ? 0 : this.GetCharacterIndexFromLineIndex(lastVisibleLine) + this.GetLineLength(lastVisibleLine) - 1;
				int length = end - start + 1;

				visibleText = this.Text.Substring(start, length);

				return new SXTextRangeEx(visibleText, start, length);
			}
			catch (Exception)
			{
				return new SXTextRangeEx("", 0, 0);
			}
		}

		private Point GetRenderPoint(SXTextRangeEx textRange)
		{
			// Top-left of the first visible character's rectangle. While layout is invalid its Y
			// is infinite.
			Rect caretRect = this.GetRectFromCharacterIndex(textRange.Start);
			Point renderPoint = new Point(caretRect.Left, caretRect.Top);

			// A finite point is stored. An infinite one is discarded: the previous stored point is
			// returned and the timer schedules another render.
			if (Double.IsInfinity(renderPoint.Y) == false)
			{
				this._renderInfo.RenderPoint = renderPoint;
			}
			else if (_renderTimer != null) // received invalid caretRect => repeat getting this information
			{
				_renderTimer.IsEnabled = true;
			}
			return this._renderInfo.RenderPoint;
		}

		private double[] VisibleLineWidths()
		{
			// lastLine is clamped to at least firstLine, so the array always has one or more
			// entries. With exactly one entry, the whole Text is measured rather than a single
			// line.
			int firstLine = this.GetFirstVisibleLineIndex();
			int lastLine = Math.Max(this.GetLastVisibleLineIndex(), firstLine);

			double[] lineWidths = new double[lastLine - firstLine + 1];
			if (lineWidths.Length == 1)
			{
				lineWidths[0] = this.MeasureString(this.Text);
			}
			else
			{
				for (int i = firstLine; i <= lastLine; i++)
				{
					string text = this.GetLineText(i);
					lineWidths[i - firstLine] = this.MeasureString(text);
				}
			}
			return lineWidths;
		}

		private double MeasureString(string str)
		{
			// Every branch returns WidthIncludingTrailingWhitespace, so trailing spaces and tabs
			// count toward the width.
			FormattedText ft = this.GetFormattedText(str);

			if (str == "")
			{
				return ft.WidthIncludingTrailingWhitespace;
			}
			else if (str.Substring(0, 1) == "\t")
			{
				return ft.WidthIncludingTrailingWhitespace;
			}
			else
			{
				return ft.WidthIncludingTrailingWhitespace;
			}
		}
		#endregion

		#region private methods input and caret
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Runs after the base TextBox handled the key, so a caret or selection that ended up
			// inside a decoration range is moved back out.
			this.AdjustInsertPosition(AdjustInsertion.Exclude);
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);

			// Preview events set the flag before the base selection handling runs, so
			// OnSelectionChanged sees it during the drag.
			this._mouseLeftBtnDown = true;
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonUp(e);

			this._mouseLeftBtnDown = false;
		}

		private void AdjustInsertPosition(AdjustInsertion adjust)
		{
			int position;
			// Without a selection, a caret inside a decoration range jumps to the range's end
			// (past a following "\r\n" when the range is the end-of-line marker), then past any
			// marker that directly precedes a line break.
			if (this.SelectionLength == 0)
			{
				position = this.MoveAwayFromDecoration(this.CaretIndex, CaretDirection.Forward);
				if (position >= 0) this.CaretIndex = position;

				this.MoveCaretBehindEndOfLine();
				return;
			}

			int start, end;
			if (adjust == AdjustInsertion.Exclude)
			{
				start = this.MoveAwayFromDecoration(this.SelectionStart, CaretDirection.Forward);
				end = this.MoveAwayFromDecoration(this.SelectionStart + this.SelectionLength, CaretDirection.Backward);
			}
			else if (adjust == AdjustInsertion.Include)
			{
				start = this.MoveAwayFromDecoration(this.SelectionStart, CaretDirection.Backward);
				end = this.MoveAwayFromDecoration(this.SelectionStart + this.SelectionLength, CaretDirection.Forward);
			}
			else
			{
				throw new ArgumentOutOfRangeException("adjust");
			}
			// The original end is captured before SelectionStart changes. The length is clamped at
			// 0 when the adjusted edges cross.
			int endPos = this.SelectionStart + this.SelectionLength;
			if (start >= 0) this.SelectionStart = start;
			if (end >= 0) endPos = end;
			this.SelectionLength = Math.Max(endPos - this.SelectionStart, 0);
		}

		private int MoveAwayFromDecoration(int index, CaretDirection direction)
		{
			SXTextRange range = null;
			// Only scheme decorations are checked, not ExtDecorations. The first decoration that
			// returns a range for the index decides the result; -1 means no range holds the index.
			foreach (Decoration decoration in this.DecorationScheme.Decorations)
			{
				range = decoration.FindPosInRange(index);
				if (range != null)
				{
					int eol = 0;
					string str = this.Text.Substring(range.Start, range.Length);
					// When the range is exactly the end-of-line marker and "\r\n" starts right at
					// its end, moving forward adds 2 so the caret lands on the next line instead
					// of between the marker and the break.
					if (str == this.EndOfLine)
					{
						if (this.Text.IndexOf("\r\n", range.End) == range.End)
							eol = 2;
					}
					return ((direction == CaretDirection.Forward) ? (range.End + eol) :
							(direction == CaretDirection.Backward) ? range.Start : -1);
				}
			}
			return -1;
		}

		private void MoveCaretBehindEndOfLine()
		{
			// move caret behind end-of-line demarcation point
			if (this.EndOfLine == "") return;

			// IndexOf equals CaretIndex only when "\r\n" starts exactly at the caret. For example,
			// with EndOfLine "#", "ab#\r\ncd" and caret 3, the preceding "#" matches and the caret
			// moves to 5, in front of "cd".
			if ((this.Text.IndexOf("\r\n", this.CaretIndex) == this.CaretIndex) &&
				 (this.CaretIndex >= this.EndOfLine.Length))
			{
				string str = this.Text.Substring(this.CaretIndex - this.EndOfLine.Length, this.EndOfLine.Length);
				if (str == this.EndOfLine)
					this.CaretIndex += 2;
			}
		}
		#endregion

		#region private methods decorations
		private static void OnDecorationSchemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// A null scheme is rejected. A new scheme gets ranges for the current text at once and
			// the control repaints.
			if (e.NewValue == null) throw new ArgumentNullException("DecorationScheme");

			SXEditEx sxEdit = o as SXEditEx;
			sxEdit.UpdateDecorations();
			sxEdit.InvalidateVisual();
		}

		private void UpdateDecorations()
		{
			// Every decoration receives the full text on each text change and scheme change, so
			// ranges always count from the start of the text.
			foreach (Decoration decoration in this.DecorationScheme.Decorations)
			{
				decoration.UpdateRanges(this.Text);
			}
			foreach (Decoration decoration in this.ExtDecorations)
			{
				decoration.UpdateRanges(this.Text);
			}
		}

		private void ColorText(SXTextRangeEx visibleText, List<Decoration> decorations)
		{
			// A null list is skipped here, whereas HighlightTextGeometry throws for one.
			if (decorations == null) return;

			foreach (Decoration decoration in decorations)
			{
				if (decoration.Type == DecorationType.ForegroundText)
				{
					List<SXTextRange> ranges = decoration.Ranges();
					foreach (SXTextRange range in ranges)
					{
						if (range.End > visibleText.Start && range.Start < visibleText.End)
						{
							// Clips a range to the visible window. With visible Start 10, visible
							// text length 20 and a range at 8 of length 5: start = max(-2, 0) = 0
							// and length = min(3, 20) - 0 = 3, colouring absolute characters 10 to
							// 12.
							int start = Math.Max(range.Start - visibleText.Start, 0);
							int length = Math.Min(range.Start - visibleText.Start + range.Length, visibleText.Text.Length) - start;
							if (length > 0)
								this._formattedText.SetForegroundBrush(decoration.Brush, start, length);
						}
					}
				}
			}
		}

		private Dictionary<Decoration, List<Geometry>> HighlightTextGeometry(SXTextRangeEx visibleText, List<Decoration> decorations)
		{
			// Builds one list per Highlight decoration, even an empty one, so DrawGeometry can
			// replay them. A decoration listed twice makes Dictionary.Add throw.
			if (decorations == null) throw new ArgumentNullException("decorations");

			Dictionary<Decoration, List<Geometry>> geometryDictionary = new Dictionary<Decoration, List<Geometry>>();

			foreach (Decoration decoration in decorations)
			{
				if (decoration.Type == DecorationType.Highlight)
				{
					List<Geometry> geometries = new List<Geometry>();

					List<SXTextRange> ranges = decoration.Ranges();

					foreach (SXTextRange range in ranges)
					{
						if (range.End > visibleText.Start && range.Start < visibleText.End)
						{
							int start = Math.Max(range.Start - visibleText.Start, 0);
							int length = Math.Min(range.Start - visibleText.Start + range.Length, visibleText.Text.Length) - start;
							if (length > 0)
							{
								// Built from the already wrapped _formattedText, so highlights
								// follow wrapped lines. They sit at the origin and are moved into
								// place in DrawGeometry.
								Geometry geometry = _formattedText.BuildHighlightGeometry(new Point(0, 0), start, length);
								geometries.Add(geometry);
							}
						}
					}

					geometryDictionary.Add(decoration, geometries);
				}
			}
			return geometryDictionary;
		}

		private string RemoveFromSelection(string text, string removeText, int selStart, ref int selLength)
		{
			// Repeatedly removes the first occurrence within the window starting at selStart,
			// shrinking selLength by the removed length each time so the window keeps covering the
			// same text. For "aXbX" with length 4, removing "X" gives "abX" with length 3, then
			// "ab" with length 2. The caller's selLength is updated through ref.
			int index = text.IndexOf(removeText, selStart, selLength);
			while (index >= 0)
			{
				text = text.Remove(index, removeText.Length);
				selLength = selLength - removeText.Length;
				index = text.IndexOf(removeText, selStart, selLength);
			}
			return text;
		}
		#endregion

		#region private methods edit commands
		private void OverrideEditCommands()
		{
			// EnterLineBreak
			this.InputBindings.Add(new InputBinding(EditingCommands.EnterLineBreak, new KeyGesture(Key.Enter)));
			CommandBinding cmdEnterLineBreak = new CommandBinding(EditingCommands.EnterLineBreak);
			cmdEnterLineBreak.Executed += new ExecutedRoutedEventHandler(HandleEnterLineBreakExecuted);
			this.CommandBindings.Add(cmdEnterLineBreak);

			// MoveLeft
			RoutedCommand cmdMoveLeft = new RoutedCommand("moveLeftCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdMoveLeft, new KeyGesture(Key.Left)));
			CommandBinding cmdMoveLeftExecuted = new CommandBinding(cmdMoveLeft);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandleMoveLeftExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// MoveRight
			RoutedCommand cmdMoveRight = new RoutedCommand("moveRightCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdMoveRight, new KeyGesture(Key.Right)));
			cmdMoveLeftExecuted = new CommandBinding(cmdMoveRight);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandleMoveRightExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// MoveUp
			RoutedCommand cmdMoveUp = new RoutedCommand("moveUpCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdMoveUp, new KeyGesture(Key.Up)));
			cmdMoveLeftExecuted = new CommandBinding(cmdMoveUp);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandleMoveUpExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// MoveDown
			RoutedCommand cmdMoveDown = new RoutedCommand("moveDownCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdMoveDown, new KeyGesture(Key.Down)));
			cmdMoveLeftExecuted = new CommandBinding(cmdMoveDown);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandleMoveDownExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// PageUp
			RoutedCommand cmdPageUp = new RoutedCommand("pageUpCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdPageUp, new KeyGesture(Key.Prior)));
			cmdMoveLeftExecuted = new CommandBinding(cmdPageUp);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandlePageUpExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// PageDown
			RoutedCommand cmdPageDown = new RoutedCommand("pageDownCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdPageDown, new KeyGesture(Key.Next)));
			cmdMoveLeftExecuted = new CommandBinding(cmdPageDown);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandlePageDownExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// Pos1
			RoutedCommand cmdPos1 = new RoutedCommand("pos1Command", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdPos1, new KeyGesture(Key.Home)));
			cmdMoveLeftExecuted = new CommandBinding(cmdPos1);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandlePos1Executed);
			this.CommandBindings.Add(cmdMoveLeftExecuted);

			// End
			RoutedCommand cmdEnd = new RoutedCommand("endCommand", typeof(SXEditEx));
			this.InputBindings.Add(new InputBinding(cmdEnd, new KeyGesture(Key.End)));
			cmdMoveLeftExecuted = new CommandBinding(cmdEnd);
			cmdMoveLeftExecuted.Executed += new ExecutedRoutedEventHandler(HandleEndExecuted);
			this.CommandBindings.Add(cmdMoveLeftExecuted);
		}

		private void HandleEnterLineBreakExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Inserts the EndOfLine marker followed by "\r\n" and places the caret after them.
			// With "#", "abcd" and caret 2, this gives "ab#\r\ncd" with caret 5. The assignment
			// raises no TextUpdated; only the final call does.
			_fireTextUpdated = false;

			string text = "\r\n";
			if (this.EndOfLine != "")
				text = EndOfLine + text;

			int caretIndex = this.CaretIndex;
			this.Text = this.Text.Insert(caretIndex, text);
			this.CaretIndex = caretIndex + text.Length;

			this.OnTextUpdated();
		}

		private void HandleMoveLeftExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			int start = GetCharacterIndexFromLineIndex(GetLineIndexFromCharacterIndex(this.CaretIndex));
			int translate;
			// At the start of a line that follows "\r\n" the caret steps two characters back, over
			// the pair, so it never lands between carriage return and line feed.
			if (this.CaretIndex == start && this.CaretIndex >= 2 &&
				this.Text.Substring(this.CaretIndex - 2, 2) == "\r\n")
			{
				translate = 2;
			}
			else
			{
				translate = 1;
			}
			// At index 0 nothing moves and no CaretMoved is raised.
			if (this.CaretIndex - translate >= 0)
			{
				this.CaretIndex -= translate;
				this.OnCaretMoved();
			}
		}

		private void HandleMoveRightExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Steps one character with no "\r\n" check and raises CaretMoved every time.
			this.CaretIndex += 1;
			this.OnCaretMoved();
		}

		private void HandleMoveUpExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			int lineIndex = GetLineIndexFromCharacterIndex(this.CaretIndex);
			// The column is an offset from the line start; MoveCaretToLine clamps it to the target
			// line's length. On the first line nothing happens.
			int caretPos = this.CaretIndex - GetCharacterIndexFromLineIndex(lineIndex);

			if (--lineIndex >= 0)
			{
				MoveCaretToLine(lineIndex, caretPos);
				this.OnCaretMoved();
			}
		}

		private void HandleMoveDownExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			int lineIndex = GetLineIndexFromCharacterIndex(this.CaretIndex);
			// Mirrors the Up handler; on the last line nothing happens.
			int caretPos = this.CaretIndex - GetCharacterIndexFromLineIndex(lineIndex);

			if (++lineIndex < this.LineCount)
			{
				MoveCaretToLine(lineIndex, caretPos);
				this.OnCaretMoved();
			}
		}

		private void HandlePageUpExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			int caretLineIndex = GetLineIndexFromCharacterIndex(this.CaretIndex);
			int caretPos = this.CaretIndex - GetCharacterIndexFromLineIndex(caretLineIndex);

			int firstLineIndex = this.GetFirstVisibleLineIndex();
			int lastLineIndex = this.GetLastVisibleLineIndex();
			int linesOnScreen = lastLineIndex - firstLineIndex;

			int lineIndex;
			if ((lastLineIndex - 2 * linesOnScreen) >= 0)
			{
				lineIndex = lastLineIndex - 2 * linesOnScreen;
				caretLineIndex = lineIndex + (caretLineIndex - firstLineIndex);
			}
			else
			{
				lineIndex = 0;
				int temp = lineIndex + (caretLineIndex - firstLineIndex);
				if (caretLineIndex != temp)
					caretLineIndex = temp;
				else if (caretLineIndex != lineIndex)
					caretLineIndex = lineIndex;
				else
					caretPos = 0;
			}
			// The caret is first placed at the start of lineIndex, then moved to the target line
			// and column.
			this.CaretIndex = this.GetCharacterIndexFromLineIndex(lineIndex);
			MoveCaretToLine(caretLineIndex, caretPos);
			this.OnCaretMoved();
		}

		private void HandlePageDownExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			int caretLineIndex = GetLineIndexFromCharacterIndex(this.CaretIndex);
			int caretPos = this.CaretIndex - GetCharacterIndexFromLineIndex(caretLineIndex);

			int firstLine = this.GetFirstVisibleLineIndex();
			int lastLine = this.GetLastVisibleLineIndex();
			int linesOnScreen = lastLine - firstLine;

			int lineIndex;
			if (firstLine + 2 * linesOnScreen < this.LineCount)
			{
				lineIndex = firstLine + 2 * linesOnScreen;
				caretLineIndex = lineIndex - (lastLine - caretLineIndex);
			}
			else
			{
				// Near the end, the caret goes to the last line when the last visible line is
				// already the last one. If it is already on the last line, caretPos becomes
				// Text.Length - 1, which MoveCaretToLine clamps to the line end.
				lineIndex = this.LineCount - 1;
				int temp = lineIndex - (lastLine - caretLineIndex);
				if (caretLineIndex != temp)
					caretLineIndex = temp;
				else if (caretLineIndex != lineIndex)
					caretLineIndex = lineIndex;
				else
					caretPos = this.Text.Length - 1;
			}
			this.CaretIndex = this.GetCharacterIndexFromLineIndex(lineIndex);
			MoveCaretToLine(caretLineIndex, caretPos);
			this.OnCaretMoved();
		}

		private void HandleEndExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			int caretLineIndex = GetLineIndexFromCharacterIndex(this.CaretIndex);
			// Passing the full line length lets MoveCaretToLine clamp it, which leaves the caret
			// in front of a trailing "\r\n".
			MoveCaretToLine(caretLineIndex, GetLineLength(caretLineIndex));
			this.OnCaretMoved();
		}

		private void HandlePos1Executed(object sender, ExecutedRoutedEventArgs e)
		{
			int lineIndex = GetLineIndexFromCharacterIndex(this.CaretIndex);
			MoveCaretToLine(lineIndex, 0);
			this.OnCaretMoved();
		}

		private void MoveCaretToLine(int lineIndex, int caretPos)
		{
			int lineStart = GetCharacterIndexFromLineIndex(lineIndex);
			int lineLength = GetLineLength(lineIndex);

			// A line that ends in "\r\n" has two characters dropped to keep the caret in front
			// of the line break; wrapped lines and the last line have none.
			if (GetLineText(lineIndex).EndsWith("\r\n", StringComparison.Ordinal))
				lineLength -= 2;

			// Columns beyond the line end are clamped. For line "abc\r\n" starting at 10, the
			// length becomes 3, so caretPos 7 gives index 13.
			if (caretPos < lineLength)
				this.CaretIndex = lineStart + caretPos;
			else
				this.CaretIndex = lineStart + lineLength;
		}

		private void UpdateCorrections()
		{
			// Applies every correction in order, each receiving the text and the caret that the
			// previous one produced. Whole passes repeat until one leaves the text unchanged;
			// caret changes alone do not cause another pass. With no corrections, one pass runs
			// and nothing changes.
			string text = Text;
			int caretIndex = CaretIndex;
			bool repeat = true;
			while (repeat == true)
			{
				string t = text;
				foreach (Correction correction in CorrectionScheme.Corrections)
				{
					text = correction.Correct(text, caretIndex);
					caretIndex = correction.CaretPosition;
				}
				repeat = (t == text) ? false : true;
			}
			// This assignment runs OnTextChanged; callers clear _fireTextUpdated first so it does
			// not raise TextUpdated.
			Text = text;
			CaretIndex = caretIndex;
		}

		protected void OnCaretMoved()
		{
			if (CaretMoved != null) CaretMoved(this, new EventArgs());
		}

		protected void OnTextUpdated()
		{ 
			// Clears the suppression started by an editing method, so the next ordinary text
			// change raises TextUpdated again.
			if (TextUpdated != null) TextUpdated(this, new EventArgs());
			_fireTextUpdated = true;
		}
		#endregion

		#region IDisposable.Members
		public void Dispose()
		{
			this.Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			// Only the first Dispose does any work. Clearing Text runs OnTextChanged once more.
			// Nulling the timer makes the later null checks skip it.
			if (!this._disposed)
			{
				if (disposing)
				{
					this.Text = "";
					if (this._renderTimer != null)
					{
						this._renderTimer.Stop();
						this._renderTimer = null;
					}
					this._disposed = true;
				}
			} 
		}
		#endregion

		/// <summary>
		/// Exclude pulls selection edges out of decoration ranges inward; Include pushes them
		/// outward to cover the ranges.
		/// </summary>
		private enum AdjustInsertion
		{
			Exclude, Include
		};

		/// <summary>
		/// Forward resolves to a range's end (plus a line break after the marker), Backward to its
		/// start.
		/// </summary>
		private enum CaretDirection
		{
			Forward, Backward
		};

		public delegate void CaretMovedEventHandler(object sender, EventArgs e);

		public delegate void TextUpdatedEventHandler(object sender, EventArgs e);
	}
}
