/*
 * Draws a grid of LED cells as a WPF element, keeping one bitmap of the unlit matrix and one of
 * the current content. Callers record colours with SetPixel, which only marks cells dirty, and
 * commit them with UpdateDisplay, whose toggle of PixelEnabledEx schedules a render. Property
 * callbacks and MeasureOverride collect RenderActions flags in the meantime. OnRender first lets
 * ResizeDisplay rebuild bitmaps for those flags, then UpdateDisplayContent paints the dirty cells
 * into the content bitmap, and finally the bitmap is drawn with its border. A DispatcherTimer,
 * started after layout updates, forces one further repaint after a delay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;

using Pelmeto.SXDisplay.SX502;

namespace Pelmeto.SXDisplay
{
    public class SXDisp : FrameworkElement, ISXDisplay, IDisposable
    {
        // Scale factor for scaling with physical unit meters to physical unit inch
        // --> size and resolution is specified in (DirectX) device independant units
        private const double INCH_PER_UNIT = 1.0/96.0;

        /// <summary>
        /// Used only when _contentBmp is created; it equals BMP_DPI so that the matrix bitmap
        /// copied into the content bitmap covers it unit for unit.
        /// </summary>
        private const int BASE_BMP_DPI = 96;

        /// <summary>
        /// With INCH_PER_UNIT this maps one device-independent unit to one bitmap pixel: 12.5 units
        /// become (int)(96 * 12.5 / 96) = 12 pixels, truncated.
        /// </summary>
        private const int BMP_DPI = 96;
        
        /// <summary>
        /// Set by the timer tick just before InvalidateVisual, so the LayoutUpdated event caused by
        /// that repaint clears the flag instead of starting the timer again.
        /// </summary>
        private bool _invalidateVisualForced = false;

        /// <summary>
        /// Work that the next OnRender must do before painting pixels; several flags can be pending
        /// at once.
        /// </summary>
        [Flags]
        private enum RenderActions
        {
            None = 0x0000,
            UpdateMatrixSize = 0x0001,
            UpdateMatrixColor = 0x0002,
            UpdateOffPixel = 0x0004,
            UpdatePixelSize = 0x0008
        }

        /// <summary>
        /// OR-ed by property callbacks and MeasureOverride, consumed and reset to None by
        /// ResizeDisplay at the start of each render.
        /// </summary>
        private RenderActions _renderActions;

        /// <summary>
        /// Filled by CalcDimensions during measure; the pixel counts are the truncated bitmap size,
        /// while ctrlSize adds the border to the matrix size.
        /// </summary>
        private struct Dimension
        {
            public Size ctrlSize;                      // Ctrl: Size > MatrixBmp: Size + Offset
            public Size matrixBmpSize;            // Bitmap for LED-Display

            public int pixelWidthMatrixBmp;           // Pixelwidth  create Bitmap
            public int pixelHeightMatrixBmp;          // Pixelheight create Bitmap
        }

        private Dimension _ctrlDim;

        /// <summary>
        /// Frozen once built, with Background and an unlit LED in every cell; ResizeDisplay draws
        /// it over _contentBmp when size or colours change.
        /// </summary>
        private RenderTargetBitmap _matrixBmp;            // Matrix-Bitmap: Matrix where the leds are placed
        private RenderTargetBitmap _contentBmp;       // Content-Bitmap: Matrix with the current pixels

        private RenderTargetBitmap _pixelOffBmp;          // Initial viewed Bitmap for one led
        /// <summary>
        /// Index i holds the LED bitmap for palette colour i.
        /// </summary>
        private RenderTargetBitmap[] _pixelBmp;           // Led-Bitmap for dispPixel 

        /// <summary>
        /// A colour of -1 is drawn as the unlit LED; dirty means the cell is repainted by the next
        /// UpdateDisplayContent.
        /// </summary>
        private class PixelInfo
        {
            public bool dirty = false;
            public int color = -1;
        }

        /// <summary>
        /// Row-major flat storage with bounds checks: cell (x, y) lives at x + y * DimX, so with
        /// DimX 120 cell (5, 2) is index 245. Non-positive dimensions are rejected in the
        /// constructor.
        /// </summary>
        private class Linear2DArray<T>
        {
            private T[] _2dArray;

            public int DimX { get; private set; }
            public int DimY { get; private set; }

            public Linear2DArray(int dimX, int dimY)
            {
                if (dimX <= 0)
                {
                    throw new ArgumentException("dimX");
                }
                if (dimY <= 0)
                {
                    throw new ArgumentException("dimY");
                }

                DimX = dimX;
                DimY = dimY;

                _2dArray = new T[DimY * DimX];
            }

            public T this[int x, int y]
            {
                get
                {
                    if (x < 0 || x >= DimX)
                    {
                        throw new ArgumentOutOfRangeException("x");
                    }
                    if (y < 0 || y >= DimY)
                    {
                        throw new ArgumentOutOfRangeException("y");
                    }

                    return _2dArray[x + (y * DimX)];
                }

                set
                {
                    if (x < 0 || x >= DimX)
                    {
                        throw new ArgumentOutOfRangeException("x");
                    }
                    if (y < 0 || y >= DimY)
                    {
                        throw new ArgumentOutOfRangeException("y");
                    }

                    _2dArray[x + (y * DimX)] = value;
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by CreateDataTree whenever LedX or LedY changes.
        /// </summary>
        private Linear2DArray<PixelInfo> _pixelInfo;
        /// <summary>
        /// Supplies the LED radius and the pixel, character and line spacing used by sizing, matrix
        /// drawing and pixel placement alike.
        /// </summary>
        private ISXDispModeDef _dispMode;

        /// <summary>
        /// Checked in SXDisp_LayoutUpdated; Dispose turns it off.
        /// </summary>
        public bool EnableInvalidateVisualTimer { get; set; }
        private TimeSpan _invalidateVisualInterval;
        /// <summary>
        /// The setter keeps the field and the timer's own interval in step.
        /// </summary>
        public TimeSpan InvalidateVisualInterval 
        { 
            get
            { 
                return _invalidateVisualInterval; 
            } 
            set
            {
                _invalidateVisualInterval = value;
                _invalidateVisualTimer.Interval = _invalidateVisualInterval;
            }
        }
        
        public SXDispUpdateMode UpdateMode { get; set; }
        
        public static readonly DependencyProperty BackgroundProperty;
        public static readonly DependencyProperty ForegroundProperty;

        public static readonly DependencyProperty BorderThicknessProperty;
        public static readonly DependencyProperty BorderBrushProperty;

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        /// <summary>
        /// Toggled by UpdateDisplay only to produce a change; its value carries no meaning, but its
        /// AffectsRender metadata schedules OnRender.
        /// </summary>
        private static readonly DependencyProperty PixelEnabledExProperty;
        /// <summary>
        /// Gate for UpdateDisplayContent; set by the PixelEnabledEx callback and by the colour
        /// rebuild in ResizeDisplay, cleared when the content is repainted.
        /// </summary>
        private bool _enablePixelExChanged;

        private bool PixelEnabledEx
        {
            get { return (bool)GetValue(PixelEnabledExProperty); }
            set { SetValue(PixelEnabledExProperty, value); }
        }

        static SXDisp()
        {
            // Coercion turns any value of 0 or less into 1 before the change callback runs, so
            // CreateDataTree never gets a size that Linear2DArray would reject. AffectsMeasure
            // makes a new LED count resize the control.
            LedXProperty = DependencyProperty.Register("LedXProperty", typeof(Int32), typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        120,
                                                        FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                        new PropertyChangedCallback(OnLedXChanged),
                                                        new CoerceValueCallback(OnLedXCoerceValue)));

            LedYProperty = DependencyProperty.Register("LedYProperty", typeof(Int32), typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        16,
                                                        FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                        new PropertyChangedCallback(OnLedYChanged),
                                                        new CoerceValueCallback(OnLedYCoerceValue)));

            // A Background change affects only colours, so its callback flags a matrix repaint but
            // no new size.
            BackgroundProperty = Control.BackgroundProperty.AddOwner(typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        (Brush)(new SolidColorBrush(Colors.Black)),
                                                        FrameworkPropertyMetadataOptions.AffectsRender |
                                                        FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender,
                                                        new PropertyChangedCallback(OnBackgroundChanged)));

            // No default is given here, so the inherited default of the shared property applies
            // until the constructor sets gray.
            ForegroundProperty = Control.ForegroundProperty.AddOwner(typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        new PropertyChangedCallback(OnForegroundChanged)));

            BorderThicknessProperty = Control.BorderThicknessProperty.AddOwner(typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        new Thickness(0, 0, 0, 0),
                                                        FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                        FrameworkPropertyMetadataOptions.AffectsRender));

            // A null brush is coerced to Transparent, so OnRender always draws the border ring
            // with a brush.
            BorderBrushProperty = Control.BorderBrushProperty.AddOwner(typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        (object)null, // BorderBrush is transparent
                                                        FrameworkPropertyMetadataOptions.AffectsRender |
                                                        FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender,
                                                        null,
                                                        new CoerceValueCallback(OnBorderBrushCoerceValue)));

            PixelEnabledExProperty = DependencyProperty.Register("PixelEnabledEx", typeof(Boolean), typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        false,
                                                        FrameworkPropertyMetadataOptions.AffectsRender,
                                                        new PropertyChangedCallback(OnPixelEnabledExChanged)));

            // AffectsMeasure, because a new mode changes LED size and spacing and therefore the
            // control size.
            DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(SXDispMode), typeof(SXDisp),
                                                        new FrameworkPropertyMetadata(
                                                        SXDispMode.SXLine16,
                                                        FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                        new PropertyChangedCallback(OnDisplayModeChanged)));
        }
        
        /// <summary>
        /// Created in the field initializer, which runs before the constructor body assigns
        /// InvalidateVisualInterval, whose setter writes to this timer.
        /// </summary>
        private DispatcherTimer _invalidateVisualTimer = new DispatcherTimer();

        /// <summary>
        /// Order matters: _dispMode must exist before any LED bitmap is made, the palette setter
        /// builds the coloured LED bitmaps, and _pixelOffBmp must exist before the first measure
        /// reads its size.
        /// </summary>
        public SXDisp()
            : base()
        {
            // LED bitmaps are scaled without smoothing, so cell edges stay sharp.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);

            _dispMode = GetDispMode(DisplayMode);

            CreateDataTree(LedX, LedY);

            // The ColorPalette setter calls CreateDispPixel, which needs the _dispMode set just
            // above.
            ColorPalette = new SX502Colors();

            _pixelOffBmp = CreatePixelBmp(Foreground);

            UpdateMode = SXDispUpdateMode.Changes;

            _renderActions = RenderActions.None;
            InvalidateVisualInterval = TimeSpan.FromSeconds(2);
            EnableInvalidateVisualTimer = true;
            _invalidateVisualTimer.Tick += new EventHandler(_invalidateVisualTimer_Tick);
            this.LayoutUpdated += new EventHandler(SXDisp_LayoutUpdated);
            // Set last on purpose: OnForegroundChanged flags UpdateOffPixel and UpdateMatrixColor
            // after _renderActions was cleared, so the first render rebuilds the unlit LED and
            // matrix in gray.
            Foreground = new SolidColorBrush(Colors.Gray);
        }
        ~SXDisp()
        {
        }

        public static readonly DependencyProperty LedXProperty;
        public static readonly DependencyProperty LedYProperty;
        public static readonly DependencyProperty DisplayModeProperty;

        private IColorPalette _colorPalette;

        public int LedX
        {
            get { return (int)GetValue(LedXProperty); }
            set { SetValue(LedXProperty, value); }
        }

        public int LedY
        {
            get { return (int)GetValue(LedYProperty); }
            set { SetValue(LedYProperty, value); }
        }
        
        public SXDispMode DisplayMode
        {
            get { return (SXDispMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }
        
        public IColorPalette ColorPalette
        {
            get { return _colorPalette; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorPalette");
                }

                _colorPalette = value;
                
                // The per-colour LED bitmaps follow the new palette at once; stored colour indices
                // are kept as they are.
                CreateDispPixel();
            }
        }

        // Set a LED-Pixel (x,y) for the next Render with the Farbpalettenindex colorIndex
        public void SetPixel(int x, int y, int colorIndex)
        {
            // Nothing is drawn here; the change only becomes visible after UpdateDisplay and the
            // render it causes.
            if (x < 0 || x >= LedX)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            if (y < 0 || y >= LedY)
            {
                throw new ArgumentOutOfRangeException("y");
            }

            // Only a new index marks the cell dirty, so setting the same colour again costs
            // nothing at the next render.
            if (_pixelInfo[x, y].color != colorIndex)
            {
                _pixelInfo[x, y].color = colorIndex;
                _pixelInfo[x, y].dirty = true;
            }
        }

        // Make the SetPixel-Commands active
        public void UpdateDisplay()
        {
            // Flipping the value guarantees a change on every call, so the change callback sets
            // _enablePixelExChanged and AffectsRender queues OnRender.
            PixelEnabledEx = !PixelEnabledEx;  //triggers UpdateDisplayContent
        }

        // Called by Ctrl-Validation
        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);
                       
            // The size depends on the unlit LED bitmap, the mode spacing, LedX, LedY and the
            // border, never on availableSize.
            Dimension dim = CalcDimensions(new Size(_pixelOffBmp.Width, _pixelOffBmp.Height), _dispMode);
            
            // Only a change of the integer bitmap size requests new bitmaps, so repeated measure
            // passes with the same result cause no rebuild.
            if (dim.pixelWidthMatrixBmp != _ctrlDim.pixelWidthMatrixBmp
                || dim.pixelHeightMatrixBmp != _ctrlDim.pixelHeightMatrixBmp)
            {
                _renderActions |= RenderActions.UpdateMatrixSize;
            }

             _ctrlDim = dim;

            return _ctrlDim.ctrlSize;
        }

        // Called by Ctrl-Validation
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            // When less room is offered in either direction, the offered size is returned;
            // otherwise the control keeps its own size even if more is available.
            if (_ctrlDim.ctrlSize.Width > finalSize.Width || _ctrlDim.ctrlSize.Height > finalSize.Height)
            {
                return finalSize;
            }

            return _ctrlDim.ctrlSize;
        }
        
        // Rendercycle by changes in Resourceindependant Pixels, Foreground or SetPixel(x,y,colorIndex)
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // ResizeDisplay runs first so that _contentBmp exists and has the current size before
            // UpdateDisplayContent draws into it.
            ResizeDisplay();
            UpdateDisplayContent(this.UpdateMode);

            try
            {
                // PointToScreen throws when the element is not connected to a presentation source;
                // the catch then ends the frame without drawing the bitmap or border.
                Point ptScreen = this.PointFromScreen(this.PointToScreen(new Point(0, 0)));
                // Only the fractional part is kept, always in [0, 1): 3.25 gives 0.25 and -0.25
                // gives 0.75. Bitmap and border are both shifted by it.
                double xoffset = ptScreen.X - Math.Floor(ptScreen.X);
                double yoffset = ptScreen.Y - Math.Floor(ptScreen.Y);

                // Content Bitmap
                dc.DrawImage(_contentBmp, new Rect(
                    xoffset + this.BorderThickness.Left,
                    yoffset + this.BorderThickness.Top,
                    _contentBmp.Width,
                    _contentBmp.Height));

                // Border Lines without overdrawing the contentbitmap
                {
                    // With a border of 2 on each side and a 100 x 50 content bitmap, the outer
                    // rectangle is 104 x 54 and the inner one 100 x 50 at (2, 2).
                    Size borderAddSize = new Size(
                        this.BorderThickness.Left + this.BorderThickness.Right + _contentBmp.Width,
                        this.BorderThickness.Top + this.BorderThickness.Bottom + _contentBmp.Height);

                    Size contentInnerSize = new Size(_contentBmp.Width, _contentBmp.Height);

                    RectangleGeometry rectOuter = new RectangleGeometry(
                        new Rect(xoffset,
                                 yoffset,
                                 borderAddSize.Width,
                                 borderAddSize.Height));

                    RectangleGeometry rectInner = new RectangleGeometry(
                        new Rect(xoffset + this.BorderThickness.Left,
                                 yoffset + this.BorderThickness.Top,
                                 contentInnerSize.Width,
                                 contentInnerSize.Height));

                    // Excluding the inner rectangle leaves only the ring, so the border brush
                    // never covers the LEDs.
                    CombinedGeometry comboBorderLines = new CombinedGeometry(GeometryCombineMode.Exclude, rectOuter, rectInner);

                    dc.DrawGeometry(this.BorderBrush, null, comboBorderLines);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Stopping first makes the timer a one-shot: each layout update yields a single delayed
        /// repaint, 2 seconds by default.
        /// </summary>
        private void _invalidateVisualTimer_Tick(object sender, EventArgs e)
        {
            _invalidateVisualTimer.Stop();
            this._invalidateVisualForced = true;
            this.InvalidateVisual();
        }

        /// <summary>
        /// After Dispose the handler does nothing, so the timer cannot be started again.
        /// </summary>
        private void SXDisp_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.EnableInvalidateVisualTimer && !_disposed)
            {
                // A running timer is not restarted, so further layout updates do not push the
                // repaint further back.
                if (!_invalidateVisualTimer.IsEnabled && !_invalidateVisualForced)
                {
                    _invalidateVisualTimer.Start();
                }

                if (_invalidateVisualForced)
                {
                    _invalidateVisualForced = false;
                }
            }
        }

        private static void OnBackgroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SXDisp ctrl = o as SXDisp;
            ctrl._renderActions |= RenderActions.UpdateMatrixColor;
        }
        
        /// <summary>
        /// The unlit LED is drawn with Foreground, so both the LED bitmap and the matrix made from
        /// it must be rebuilt.
        /// </summary>
        private static void OnForegroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SXDisp ctrl = o as SXDisp;
            ctrl._renderActions |= RenderActions.UpdateOffPixel;
            ctrl._renderActions |= RenderActions.UpdateMatrixColor;
        }

        private static object OnBorderBrushCoerceValue(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
            {
                return Brushes.Transparent;
            }
            return baseValue;
        }

        /// <summary>
        /// A new data tree drops every stored colour; the remeasure that AffectsMeasure causes then
        /// flags new bitmaps if the size changed.
        /// </summary>
        private static void OnLedXChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SXDisp ctrl = o as SXDisp;
            ctrl.CreateDataTree((int)e.NewValue, ctrl.LedY);            
        }

        private static void OnLedYChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SXDisp ctrl = o as SXDisp;
            ctrl.CreateDataTree(ctrl.LedX, (int)e.NewValue);
        }

        /// <summary>
        /// For example -5 and 0 both become 1; positive values pass through.
        /// </summary>
        private static object OnLedXCoerceValue(DependencyObject d, object baseValue)
        {
            if ((int)baseValue <= 0)
            {
                return 1;
            }

            return baseValue;
        }

        private static object OnLedYCoerceValue(DependencyObject d, object baseValue)
        {
            if ((int)baseValue <= 0)
            {
                return 1;
            }

            return baseValue;
        }
        
        /// <summary>
        /// Only the gate is set here; the render itself comes from the AffectsRender metadata.
        /// </summary>
        private static void OnPixelEnabledExChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SXDisp ctrl = o as SXDisp;
            ctrl._enablePixelExChanged = true;
        }

        private static void OnDisplayModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SXDisp ctrl = o as SXDisp;
            // LED bitmaps are rebuilt here so the measure pass this property affects uses the new
            // LED size; the matrix follows in the next render.
            ctrl._dispMode = ctrl.GetDispMode((SXDispMode)e.NewValue);
            ctrl.CreateDispPixel();
            ctrl._pixelOffBmp = ctrl.CreatePixelBmp(ctrl.Foreground);
            // The matrix colour rebuild also marks every lit cell dirty in ResizeDisplay, so lit
            // LEDs are redrawn with the new bitmaps.
            ctrl._renderActions |= RenderActions.UpdateMatrixColor;
        }

        /// <summary>
        /// Applies pending flags in an order each step relies on: LED bitmaps first, because the
        /// matrix is drawn from _pixelOffBmp, then a new content bitmap, then the colour rebuild
        /// that draws into it.
        /// </summary>
        private void ResizeDisplay()
        {
            if (_renderActions.HasFlag(RenderActions.UpdatePixelSize))
            {
                CreateDispPixel();
                _pixelOffBmp = CreatePixelBmp(Foreground);
            }

            if (_renderActions.HasFlag(RenderActions.UpdateOffPixel))
            {
                _pixelOffBmp = CreatePixelBmp(Foreground);
            }

            if (_renderActions.HasFlag(RenderActions.UpdateMatrixSize))
            {
                // Sized from _ctrlDim of the last measure; a new RenderTargetBitmap starts fully
                // transparent, so the matrix is copied in straight away.
                _contentBmp = new RenderTargetBitmap(_ctrlDim.pixelWidthMatrixBmp,
                                                     _ctrlDim.pixelHeightMatrixBmp,
                                                     BASE_BMP_DPI,
                                                     BASE_BMP_DPI,
                                                     PixelFormats.Pbgra32);

                _matrixBmp = CreateMatrixBmp();

                CopyBmp(_matrixBmp, _contentBmp); 
            }

            if (_renderActions.HasFlag(RenderActions.UpdateMatrixColor))
            {
                _matrixBmp = CreateMatrixBmp();
                CopyBmp(_matrixBmp, _contentBmp);

                // Every cell with a colour is marked dirty and the gate opened, so
                // UpdateDisplayContent, which follows in the same render, paints lit LEDs over the
                // fresh matrix.
                for (int x = 0; x < _pixelInfo.DimX; x++)
                {
                    for (int y = 0; y < _pixelInfo.DimY; y++)
                    {
                        if (_pixelInfo[x, y].color >= 0)
                        {
                            _pixelInfo[x, y].dirty = true;
                            _enablePixelExChanged = true;
                        }
                    }
                }
            }

            // Flags set after this point wait for the next render; a render with nothing pending
            // skips every rebuild.
            _renderActions = RenderActions.None;
        }

        private Dimension CalcDimensions(Size dispPixel, ISXDispModeDef dispMode)
        {
            if (dispMode == null)
            {
                throw new ArgumentNullException("dispMode");
            }

            // Don't use Brushes such as GradientBrush where the => SizeMeasures differ! 
            Dimension dim = new Dimension();
            
            // With, say, LedX 120, a 4-unit LED and PixelSpace 1, the width is 120 * 5 + 1 = 601
            // units: one space before every LED plus one after the last.
            dim.matrixBmpSize.Width  = (LedX * (dispPixel.Width + dispMode.PixelSpace)) + dispMode.PixelSpace;
            dim.matrixBmpSize.Height = (LedY * (dispPixel.Height + dispMode.PixelSpace)) + dispMode.PixelSpace;

            if (dispMode.LineSpacePos > 0)
            {
                // Counts gaps between row groups, with none after the last group: LedY 16 with
                // LineSpacePos 8 gives 1 gap, LedY 17 gives 2.
                int zeilenAbstand = ((LedY % dispMode.LineSpacePos) == 0) ?
                    (LedY/dispMode.LineSpacePos)-1 : (LedY/dispMode.LineSpacePos);
                
                dim.matrixBmpSize.Height += dispMode.LineSpace * zeilenAbstand; 
            }

            // Same gap count for column groups: LedX 120 with CharSpacePos 6 gives 19 gaps, LedX
            // 121 gives 20.
            if (dispMode.CharSpacePos > 0)
            {
                int charAbstand = ((LedX % dispMode.CharSpacePos) == 0) ?
                    (LedX/dispMode.CharSpacePos)-1 : (LedX/dispMode.CharSpacePos);

                dim.matrixBmpSize.Width += dispMode.CharSpace * charAbstand;
            }

            // Truncated, so a matrix 601.7 units wide gets a 601-pixel bitmap; MeasureOverride
            // compares these integers.
            dim.pixelWidthMatrixBmp = (int)(BMP_DPI * dim.matrixBmpSize.Width * INCH_PER_UNIT);
            dim.pixelHeightMatrixBmp = (int)(BMP_DPI * dim.matrixBmpSize.Height * INCH_PER_UNIT);

            // The border is added outside the matrix, matching the ring that OnRender draws around
            // the content bitmap.
            dim.ctrlSize.Width = dim.matrixBmpSize.Width + this.BorderThickness.Left + this.BorderThickness.Right;
            dim.ctrlSize.Height = dim.matrixBmpSize.Height + this.BorderThickness.Top + this.BorderThickness.Bottom;

            return dim;
        }
        
        /// <summary>
        /// Paints Background and an unlit LED in every cell with the same offsets that
        /// CalcDimensions sizes and UpdateDisplayPixel uses; changing the spacing in one place
        /// without the others misplaces lit LEDs. It reads _ctrlDim, so it relies on the last
        /// measure pass.
        /// </summary>
        private RenderTargetBitmap CreateMatrixBmp()
        {
            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawRectangle(this.Background,
                                 null, new Rect(0, 0,
                                 _ctrlDim.matrixBmpSize.Width, _ctrlDim.matrixBmpSize.Height));

                double posX = 0;
                double posY = 0;

                for (int zeile = 0; zeile < LedY; zeile++)
                {
                    posX = _dispMode.PixelSpace;
                    // Only the first row gets the leading space here; later rows are advanced at
                    // the end of the loop.
                    posY += (zeile == 0) ? _dispMode.PixelSpace : 0;

                    for (int spalte = 0; spalte < LedX; spalte++)
                    {
                        dc.DrawImage(_pixelOffBmp, new Rect(posX, posY, _pixelOffBmp.Width, _pixelOffBmp.Height));

                        // The group gap follows the cell that closes a group: with CharSpacePos 5
                        // it is added after columns 4, 9 and 14, so column 5 starts one CharSpace
                        // further right.
                        if (_dispMode.CharSpacePos > 0)
                        {
                            if (((spalte + 1) % _dispMode.CharSpacePos) == 0)
                            {
                                posX += _dispMode.CharSpace;
                            }
                        }

                        posX += _pixelOffBmp.Width + _dispMode.PixelSpace;
                    }

                    // Rows use the same rule with LineSpacePos and LineSpace.
                    if (_dispMode.LineSpacePos > 0)
                    {
                        if (((zeile + 1) % _dispMode.LineSpacePos) == 0)
                        {
                            posY += _dispMode.LineSpace;
                        }
                    }

                    posY += _pixelOffBmp.Height + _dispMode.PixelSpace;
                }
            }

            // Frozen after rendering, so the bitmap cannot change; every rebuild creates a new
            // one.
            RenderTargetBitmap contentBmp = new RenderTargetBitmap(_ctrlDim.pixelWidthMatrixBmp,
                                                                   _ctrlDim.pixelHeightMatrixBmp,
                                                                   BMP_DPI,
                                                                   BMP_DPI,
                                                                   PixelFormats.Pbgra32);

            contentBmp.Render(dv);
            contentBmp.Freeze();

            return contentBmp;
        }

        /// <summary>
        /// An LED is a square of side 2 * PixelRad filled with pixBrush.
        /// </summary>
        private RenderTargetBitmap CreatePixelBmp(Brush pixBrush)
        {
            double pixelWide = 2 * _dispMode.PixelRad;
            double pixelHigh = 2 * _dispMode.PixelRad;

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawRectangle(pixBrush,
                                 null,
                                 new Rect(0, 0, pixelWide, pixelHigh));
            }
                        
            // Truncated: PixelRad 1.75 gives 3.5 units and a 3-pixel bitmap whose Width is 3, and
            // layout spaces cells by that truncated width.
            int pixelWidth = (int)(BMP_DPI * pixelWide * INCH_PER_UNIT);
            int pixelHeight = (int)(BMP_DPI * pixelHigh * INCH_PER_UNIT);
            
            RenderTargetBitmap pixelBmp = new RenderTargetBitmap(pixelWidth, pixelHeight, BMP_DPI, BMP_DPI, PixelFormats.Pbgra32);
            pixelBmp.Render(dv);
            pixelBmp.Freeze();

            return pixelBmp;
        }

        /// <summary>
        /// Places srcBmp at its own size in units at the origin of destBmp.
        /// </summary>
        private void CopyBmp(RenderTargetBitmap srcBmp, RenderTargetBitmap destBmp)
        {
            if (srcBmp == null)
            {
                throw new ArgumentNullException("srcBmp");
            }

            if (destBmp == null)
            {
                throw new ArgumentNullException("destBmp");
            }

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawImage(srcBmp, new Rect(0, 0, srcBmp.Width, srcBmp.Height));
            }

            // RenderTargetBitmap.Render draws over what destBmp already holds, so transparent
            // parts of the source leave the old content visible.
            destBmp.Render(dv);
        }

        /// <summary>
        /// The array index equals the palette colour index, which is how UpdateDisplayPixel finds a
        /// colour; needs _dispMode for the LED size.
        /// </summary>
        private void CreateDispPixel()
        {
            _pixelBmp = new RenderTargetBitmap[_colorPalette.ColorCount];

            for (int i = 0; i < _colorPalette.ColorCount; ++i)
            {
                _pixelBmp[i] = CreatePixelBmp(new SolidColorBrush(_colorPalette.GetColor(i)));
            }
        }
                
        /// <summary>
        /// Each cell gets its own PixelInfo (colour -1, not dirty), because an array of a class
        /// type starts out as nulls; all earlier SetPixel colours are dropped.
        /// </summary>
        private void CreateDataTree(int xDispPixel, int yDispPixel)
        {
            _pixelInfo = new Linear2DArray<PixelInfo>(xDispPixel, yDispPixel);

            for (int i = 0; i < _pixelInfo.DimX; ++i)
            {
                for (int j = 0; j < _pixelInfo.DimY; ++j)
                {
                    _pixelInfo[i, j] = new PixelInfo();
                }
            }
        }

        /// <summary>
        /// Draws one cell into a visual that is being built; callers must have drawn the existing
        /// content first.
        /// </summary>
        private void UpdateDisplayPixel(DrawingContext dc, int x, int y, int colorIndex)
        {
            if (_colorPalette == null)
            {
                throw new ArgumentNullException("_colorPalette");
            }

            if (x >= LedX)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            if (y >= LedY)
            {
                throw new ArgumentOutOfRangeException("y");
            }
            
            // With PixelSpace 1, a 4-unit LED, CharSpacePos 5 and CharSpace 3, column 7 lands at 1
            // + 7 * 5 + 3 * (7 / 5) = 39, the same spot where CreateMatrixBmp drew its unlit LED.
            double xPos = _dispMode.PixelSpace;
            double yPos = _dispMode.PixelSpace;

            // Display-Position
            xPos += ((x/1) * (_pixelOffBmp.Width + _dispMode.PixelSpace));
            yPos += ((y/1) * (_pixelOffBmp.Height + _dispMode.PixelSpace));

            if (_dispMode.LineSpacePos > 0)
            {
                yPos += _dispMode.LineSpace * (y / _dispMode.LineSpacePos);
            }

            if (_dispMode.CharSpacePos > 0)
            {
                xPos += _dispMode.CharSpace * (x / _dispMode.CharSpacePos);
            }

            // Draw Dot
            RenderTargetBitmap libTarget;

            // A negative index draws the unlit LED, so SetPixel with -1 switches a cell off; a
            // non-negative index must be below the palette's ColorCount to find a bitmap.
            if (colorIndex >= 0)
            {
                libTarget = _pixelBmp[colorIndex];
            }
            else
            {
                libTarget = _pixelOffBmp;
            }
            
            dc.DrawImage(libTarget, new Rect(xPos, yPos, libTarget.Width, libTarget.Height));
        }
                
        // Update DisplayPixels changed through  SetPixel
        private void UpdateDisplayContent(SXDispUpdateMode mode)
        {
            // Renders caused by layout or the timer find the gate closed and leave the content
            // bitmap untouched.
            if (!_enablePixelExChanged)
            {
                return;
            }

            _enablePixelExChanged = false;

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                // The current content goes into the visual first, so cells that are not dirty keep
                // what was painted before.
                dc.DrawImage(_contentBmp, new Rect(0, 0, _ctrlDim.matrixBmpSize.Width, _ctrlDim.matrixBmpSize.Height));

                for (int x = 0; x < _pixelInfo.DimX; x++)
                {
                    for (int y = 0; y < _pixelInfo.DimY; y++)
                    {
                        if (_pixelInfo[x, y].dirty)
                        {
                            // Cleared before drawing, so each change is painted once until
                            // SetPixel or a colour rebuild marks the cell again.
                            _pixelInfo[x, y].dirty = false;

                            UpdateDisplayPixel(dc, x, y, _pixelInfo[x,y].color);
                        }
                    }
                }
            }

            // Render draws the visual over the bitmap's existing pixels.
            _contentBmp.Render(dv);
        }        
        
        // Get the mode for the wanted Displaykind
        private ISXDispModeDef GetDispMode(SXDispMode dispMode)
        {
            switch (dispMode)
            {
                case SXDispMode.SX5x7:
                    return new SX5x7DispMode();

                case SXDispMode.SXLine16:
                    return new SXLine16DispMode();

                case SXDispMode.SXLine7:
                    return new SXLine7DispMode();

                case SXDispMode.SXLine8:
                    return new SXLine8DispMode();

                case SXDispMode.SXMatrix:
                    return new SXMatrixDispMode();

                // Values outside the five listed modes are rejected.
                default:
                    throw new ArgumentException("dispMode");
            }
        }



        #region IDispose
        public void Dispose()
        {
            Dispose(true);
        }

        private bool _disposed = false;

        /// <summary>
        /// The body runs only once; later calls find _disposed set and do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Turning off EnableInvalidateVisualTimer and setting _disposed keeps
                // SXDisp_LayoutUpdated from starting the stopped timer again.
                if (disposing)
                {
                    this.EnableInvalidateVisualTimer = false;
                    _invalidateVisualTimer.Stop();
                    _disposed = true;
                }
            }
        }
        #endregion

        // Test enables/disable the Pixels according to the value of enable
        private void UpdateDisplayTest(bool enable)
        {
            if (!_enablePixelExChanged)
            {
                return;
            }

            _enablePixelExChanged = false;

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawImage(_contentBmp, new Rect(0, 0, _ctrlDim.matrixBmpSize.Width, _ctrlDim.matrixBmpSize.Height));

                for (int j = 0; j < LedY; j++)
                {
                    for (int i = 0; i < LedX; i++)
                    {
                        if (i%1 == 0)
                        {
                            int color = (enable) ? 2 : -1;
                            UpdateDisplayPixel(dc, i, j, color);
                        }
                    }
                }
            }
            _contentBmp.Render(dv);
        }
    }
}
