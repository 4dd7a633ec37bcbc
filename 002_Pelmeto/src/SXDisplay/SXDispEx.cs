/*
 * Renders a grid of LedX by LedY display pixels as a WPF element by painting squares into a
 * WriteableBitmap, then drawing that bitmap inside a border. Callers set colour indexes with
 * SetPixel, which only marks pixels dirty. The dirty pixels are painted during OnRender, which is
 * reached either through UpdateDisplay or through a timer that LayoutUpdated restarts.
 * MeasureOverride derives the bitmap size from the current display mode's spacing values and flags
 * a rebuild when that size changes; colour changes flag a rebuild too. OnRender runs ResizeDisplay
 * first, so the bitmap matches the last measured size before anything is drawn. A left-button
 * press and release on the element raise a routed Click event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using Pelmeto.SXDisplay.SX502;

namespace Pelmeto.SXDisplay
{
  public class SXDispEx : FrameworkElement, ISXDisplay, IDisposable
  {
    #region private class/type definitions
    /// <summary>
    /// Per-pixel state: a colorIndex below zero is drawn in Foreground, any other value in the
    /// palette colour. The dirty flag marks the pixel for the next incremental DrawMatrix pass.
    /// </summary>
    private class PixelInfo
    {
      public bool dirty = false;
      public int colorIndex = -1;
    }

    /// <summary>
    /// Fixed-size grid stored row by row in a single array. Both indexers reject coordinates
    /// outside 0..Dim-1, and the constructor rejects sizes that are not positive.
    /// </summary>
    private class Linear2DArray<T>
    {
      private T[] _2dArray;

      public int DimX { get; private set; }
      public int DimY { get; private set; }

      public Linear2DArray(int dimX, int dimY)
      {
        if (dimX <= 0) throw new ArgumentException("dimX");
        if (dimY <= 0) throw new ArgumentException("dimY");

        this.DimX = dimX;
        this.DimY = dimY;

        _2dArray = new T[this.DimY * this.DimX];
      }

      public T this[int x, int y]
      {
        get
        {
          if (x < 0 || x >= this.DimX) throw new ArgumentOutOfRangeException("x");
          if (y < 0 || y >= this.DimY) throw new ArgumentOutOfRangeException("y");

          // Row-major index: with DimX 120, cell (5, 2) is element 5 + 2 * 120 = 245.
          return _2dArray[x + y * this.DimX];
        }
        set
        {
          if (x < 0 || x >= this.DimX) throw new ArgumentOutOfRangeException("x");
          if (y < 0 || y >= this.DimY) throw new ArgumentOutOfRangeException("y");

          _2dArray[x + y * this.DimX] = value;
        }
      }
    }

    /// <summary>
    /// Bits collected by the measure and colour callbacks between renders; ResizeDisplay reads them
    /// and then clears them all.
    /// </summary>
    [Flags]
    private enum RenderActions { None = 0, UpdateMatrixSize = 1, UpdateMatrixColor = 2, UpdatePixelSize = 4 };

    /// <summary>
    /// Results of CalcDimensions: matrixBmpSize in layout units, the bitmap's integer pixel size,
    /// and ctrlSize, which adds BorderThickness on each side.
    /// </summary>
    private struct Dimension
    {
      public Size ctrlSize;
      public Size matrixBmpSize;
      public int pixelWidthMatrixBmp;
      public int pixelHeightMatrixBmp;
    }
    #endregion
    #region private member
    // Height (heigth) was mixed with Width somewhere during development. Current version works as expected, but there might be some left over.
    // Anyway, at least i get confused with the Width and Height stuff, so i decided to not cleanup the code.
    private const double INCH_PER_UNIT = 1.0 / 96.0;
    private const int BASE_BMP_DPI = 96;
    private const int BMP_DPI = 96;

    /// <summary>
    /// Set by the timer tick so OnRender paints dirty pixels, and cleared again by the next
    /// LayoutUpdated.
    /// </summary>
    private bool _invalidateVisualForced = false;

    private RenderActions _renderActions;
    /// <summary>
    /// Starts all zero, so the first MeasureOverride sees a size change and flags the bitmap to be
    /// built.
    /// </summary>
    private Dimension _ctrlDim;

    private WriteableBitmap _wrMatrixBmp;
    private Linear2DArray<PixelInfo> _pixelInfo;
    private ISXDispModeDef _dispMode;
    /// <summary>
    /// Set when PixelEnabledEx flips; it tells OnRender to paint the dirty pixels, and OnRender
    /// resets it.
    /// </summary>
    private bool _enablePixelExChanged = false;

    private bool _disposed = false;

    /// <summary>
    /// True only between a left press on this element and the matching release or the mouse
    /// leaving.
    /// </summary>
    private bool _mouseLeftBtnDown = false;

    private TimeSpan _invalidateVisualInterval = TimeSpan.FromSeconds(2);
    #endregion member

    #region display rendering
    public bool EnableInvalidateVisualTimer { get; set; }
    public TimeSpan InvalidateVisualInterval
    {
      get
      {
        return _invalidateVisualInterval;
      }
      // The timer field is initialised before the constructor body runs, so the constructor can
      // already use this setter.
      set
      {
        _invalidateVisualInterval = value;
        _invalidateVisualTimer.Interval = _invalidateVisualInterval;
      }
    }
    #endregion display rendering
    #region dependency properties
    #region styling properties

    public static readonly DependencyProperty BackgroundProperty;
    public static readonly DependencyProperty ForegroundProperty;
    public static readonly DependencyProperty BorderThicknessProperty;
    public static readonly DependencyProperty BorderBrushProperty;
    private static readonly DependencyProperty PixelEnabledExProperty;

    /// <summary>
    /// Background is a Color, not a Brush; CreateMatrixBmp fills the whole bitmap with it before
    /// drawing the pixels.
    /// </summary>
    public Color Background { get { return (Color)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
    public Color Foreground { get { return (Color)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
    public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
    public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
    /// <summary>
    /// The value itself carries no meaning. Flipping it fires OnPixelEnabledExChanged and, through
    /// AffectsRender, schedules a new render.
    /// </summary>
    private bool PixelEnabledEx { get { return (bool)GetValue(PixelEnabledExProperty); } set { SetValue(PixelEnabledExProperty, value); } }

    /// <summary>
    /// Registers the dependency properties and the Click event once per type. LedX, LedY and
    /// DisplayMode use AffectsMeasure, so changing any of them re-runs MeasureOverride and can
    /// resize the bitmap.
    /// </summary>
    static SXDispEx()
    {
      SXDispEx.LedXProperty = DependencyProperty.Register(
        "LedX",
        typeof(int),
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          120,
          FrameworkPropertyMetadataOptions.AffectsMeasure,
          new PropertyChangedCallback(OnLedXChanged),
          new CoerceValueCallback(OnLedXCoerceValue))
        );

      SXDispEx.LedYProperty = DependencyProperty.Register(
        "LedY",
        typeof(int),
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          16,
          FrameworkPropertyMetadataOptions.AffectsMeasure,
          new PropertyChangedCallback(OnLedYChanged),
          new CoerceValueCallback(OnLedYCoerceValue))
        );

      SXDispEx.BackgroundProperty = DependencyProperty.Register(
        "Background",
        typeof(Color),
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          Colors.Black,
          FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender,
          new PropertyChangedCallback(OnBackgroundChanged))
        );

      SXDispEx.ForegroundProperty = DependencyProperty.Register(
        "Foreground",
        typeof(Color),
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          Colors.Transparent,
          FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender,
          new PropertyChangedCallback(OnForegroundChanged))
        );

      // BorderThickness affects measure as well as render, because ctrlSize includes it.
      SXDispEx.BorderThicknessProperty = Control.BorderThicknessProperty.AddOwner(
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          new Thickness(0, 0, 0, 0),
          FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender)
        );

      // Coercion turns a null brush into Transparent, so OnRender always has a brush to fill the
      // border geometry with.
      SXDispEx.BorderBrushProperty = Control.BorderBrushProperty.AddOwner(
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          null,
          FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender,
          null,
          new CoerceValueCallback(OnBorderBrushCoerceValue))
        );

      SXDispEx.PixelEnabledExProperty = DependencyProperty.Register(
        "PixelEnabledEx",
        typeof(bool),
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          false,
          FrameworkPropertyMetadataOptions.AffectsRender,
          new PropertyChangedCallback(OnPixelEnabledExChanged))
        );

      SXDispEx.DisplayModeProperty = DependencyProperty.Register(
        "DisplayMode",
        typeof(SXDispMode),
        typeof(SXDispEx),
        new FrameworkPropertyMetadata(
          SXDispMode.SXLine16,
          FrameworkPropertyMetadataOptions.AffectsMeasure,
          new PropertyChangedCallback(OnDisplayModeChanged))
        );

      // Shares ButtonBase.ClickEvent, so ancestors listening for a button Click also receive this
      // element's clicks.
      SXDispEx.ClickEvent = ButtonBase.ClickEvent.AddOwner(typeof(SXDispEx));
      EventManager.RegisterClassHandler(typeof(SXDispEx), SXDispEx.ClickEvent, new RoutedEventHandler(ClassClickHandler));
    }

    #endregion styling properties
    #region click event
    public static readonly RoutedEvent ClickEvent;

    public event RoutedEventHandler Click
    {
      add { AddHandler(ClickEvent, value); }
      remove { RemoveHandler(ClickEvent, value); }
    }

    protected virtual void OnClick()
    {
      RaiseEvent(new RoutedEventArgs(SXDispEx.ClickEvent));
    }
    private static void ClassClickHandler(object sender, RoutedEventArgs e)
    {
    }
    #endregion click event
    #region mode properties

    public static readonly DependencyProperty LedXProperty;
    public static readonly DependencyProperty LedYProperty;
    public static readonly DependencyProperty DisplayModeProperty;

    public int LedX { get { return (int)GetValue(LedXProperty); } set { SetValue(LedXProperty, value); } }
    public int LedY { get { return (int)GetValue(LedYProperty); } set { SetValue(LedYProperty, value); } }
    public SXDispMode DisplayMode { get { return (SXDispMode)GetValue(DisplayModeProperty); } set { SetValue(DisplayModeProperty, value); } }
    #endregion mode properties
    #endregion dependency properties

    public SXDispEx()
      : base()
    {
      RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);

      // The mode definition and the pixel grid are built here from the default property values,
      // because the change callbacks run only on later changes.
      _dispMode = GetDispMode(this.DisplayMode);
      CreatePixelInfo(this.LedX, this.LedY);
      this.ColorPalette = new SX502Colors();
      _renderActions = RenderActions.None;

      this.InvalidateVisualInterval = TimeSpan.FromSeconds(2);
      this.EnableInvalidateVisualTimer = true;
      // The tick handler and the LayoutUpdated handler together form a loop: a layout update
      // starts the timer, the tick forces a render, and the next layout update rearms the timer.
      _invalidateVisualTimer.Tick += new EventHandler(_invalidateVisualTimer_Tick);
      this.LayoutUpdated += new EventHandler(SXDispEx_LayoutUpdated);

      // Setting Foreground fires OnForegroundChanged, so the first render also rebuilds the bitmap
      // for the colour change.
      Foreground = Color.FromRgb(60, 60, 60);

      return;
    }

    ~SXDispEx()
    {

    }

    private IColorPalette _colorPalette;
    private DispatcherTimer _invalidateVisualTimer = new DispatcherTimer();
    /// <summary>
    /// Maps non-negative pixel colour indexes to colours in DrawMatrix. The setter rejects null, so
    /// DrawMatrix calls it without a check.
    /// </summary>
    public IColorPalette ColorPalette
    {
      set
      {
        if (value == null) throw new ArgumentNullException("ColorPalette");
        _colorPalette = value;
      }
      get
      {
        return _colorPalette;
      }
    }

    /// <summary>
    /// Changes are only recorded; the bitmap is untouched until the next render that paints dirty
    /// pixels. Setting the same index again leaves the dirty flag alone and costs no redraw.
    /// </summary>
    public void SetPixel(int x, int y, int colorIndex)
    {
      if (x < 0 || x >= this.LedX) throw new ArgumentOutOfRangeException("x");
      if (y < 0 || y >= this.LedY) throw new ArgumentOutOfRangeException("y");

      if (_pixelInfo[x, y].colorIndex != colorIndex)
      {
        _pixelInfo[x, y].colorIndex = colorIndex;
        _pixelInfo[x, y].dirty = true;
      }

      return;
    }

    /// <summary>
    /// Flips the private PixelEnabledEx property: its callback sets _enablePixelExChanged and WPF
    /// schedules OnRender, which then paints only the dirty pixels.
    /// </summary>
    public void UpdateDisplay()
    {
      PixelEnabledEx = !PixelEnabledEx;
      return;
    }

    /// <summary>
    /// The returned desired size is the bitmap size plus BorderThickness, computed from the mode's
    /// pixel radius and spacing; the available size is not taken into account.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
      base.MeasureOverride(availableSize);

      int pixelWidth, pixelHeight;
      GetDispPixelSize(_dispMode.PixelRad, out pixelWidth, out pixelHeight);

      Dimension newCtrlDim = CalcDimensions(pixelWidth, pixelHeight, _dispMode);

      // Only a change in the integer bitmap size flags a rebuild; a new unit size that truncates
      // to the same pixel size reuses the existing bitmap.
      if (newCtrlDim.pixelWidthMatrixBmp != _ctrlDim.pixelWidthMatrixBmp || newCtrlDim.pixelHeightMatrixBmp != _ctrlDim.pixelHeightMatrixBmp)
      {
        _renderActions |= RenderActions.UpdateMatrixSize;
      }

      _ctrlDim = newCtrlDim;

      return _ctrlDim.ctrlSize;
    }
    /// <summary>
    /// Keeps the measured size when it fits inside finalSize, and otherwise takes finalSize;
    /// OnRender still draws the bitmap at its full size.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      base.ArrangeOverride(finalSize);

      if (_ctrlDim.ctrlSize.Width <= finalSize.Width && _ctrlDim.ctrlSize.Height <= finalSize.Height)
      {
        return _ctrlDim.ctrlSize;
      }
      else
      {
        return finalSize;
      }
    }
    protected override void OnRender(DrawingContext dc)
    {
      base.OnRender(dc);

      // Must run before DrawMatrix, so that _wrMatrixBmp matches _ctrlDim; DrawMatrix throws when
      // the bitmap's pixel size differs.
      ResizeDisplay();

      if (_enablePixelExChanged || _invalidateVisualForced)
      {
        _enablePixelExChanged = false;
        // Incremental pass: only dirty pixels are repainted, and their flags are cleared.
        DrawMatrix(_wrMatrixBmp, false);
      }

      // PointToScreen throws when the element is not connected to a presentation source. The catch
      // ends such a pass without drawing the image or the border.
      try
      {
        Point controlPixelPoint = this.PointFromScreen(this.PointToScreen(new Point(0, 0)));
        // Only the fractional part of the round-tripped origin is used. For example, an X of 10.4
        // gives an offset of 0.4, which is added to every rectangle drawn below.
        double xOffSubPixel = controlPixelPoint.X - Math.Floor(controlPixelPoint.X);
        double yOffSubPixel = controlPixelPoint.Y - Math.Floor(controlPixelPoint.Y);

        dc.DrawImage(_wrMatrixBmp, new Rect(xOffSubPixel + BorderThickness.Left, yOffSubPixel + BorderThickness.Top, _wrMatrixBmp.Width, _wrMatrixBmp.Height));

        Size borderSize = new Size((BorderThickness.Left + BorderThickness.Right) + _wrMatrixBmp.Width, (BorderThickness.Top + BorderThickness.Bottom) + _wrMatrixBmp.Height);
        Size innerSize = new Size(_wrMatrixBmp.Width, _wrMatrixBmp.Height);
        RectangleGeometry rgBorderRect = new RectangleGeometry(new Rect(xOffSubPixel, yOffSubPixel, borderSize.Width, borderSize.Height));
        RectangleGeometry rgInnerRect = new RectangleGeometry(new Rect(xOffSubPixel + BorderThickness.Left, yOffSubPixel + BorderThickness.Top, innerSize.Width, innerSize.Height));
        // The outer rectangle minus the bitmap area leaves just the frame, so BorderBrush paints a
        // band of BorderThickness on each side and nothing over the pixels.
        CombinedGeometry geometry = new CombinedGeometry(GeometryCombineMode.Exclude, rgBorderRect, rgInnerRect);
        dc.DrawGeometry(BorderBrush, null, geometry);
      }
      catch (Exception)
      {
      }
      return;
    }

    /// <summary>
    /// Stopping the timer makes each cycle fire once; LayoutUpdated restarts it afterwards.
    /// </summary>
    private void _invalidateVisualTimer_Tick(object sender, EventArgs e)
    {
      _invalidateVisualTimer.Stop();
      _invalidateVisualForced = true;
      this.InvalidateVisual(); // this causes OnRender to be called, so I can check for "dirty" pixels to update the matrix-bitmap
      return;
    }

    /// <summary>
    /// While the timer is enabled and the control is not disposed, it starts the timer when it is
    /// idle and no forced pass is pending. Otherwise it clears the forced flag, so the timer
    /// restarts on the layout update after that.
    /// </summary>
    private void SXDispEx_LayoutUpdated(object sender, EventArgs e)
    {
      if (this.EnableInvalidateVisualTimer && !_disposed)
      {
        if (!_invalidateVisualTimer.IsEnabled && !_invalidateVisualForced)
        {
          _invalidateVisualTimer.Start();
        }
        if (_invalidateVisualForced)
        {
          _invalidateVisualForced = false;
        }
      }

      return;
    }

    /// <summary>
    /// A colour change rebuilds the whole bitmap on the next render, because the background fill
    /// and the Foreground-coloured pixels may both change.
    /// </summary>
    private static void OnBackgroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      SXDispEx disp = o as SXDispEx;
      disp._renderActions |= SXDispEx.RenderActions.UpdateMatrixColor;
      return;
    }

    private static void OnForegroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      SXDispEx disp = o as SXDispEx;
      disp._renderActions |= SXDispEx.RenderActions.UpdateMatrixColor;
      return;
    }

    private static object OnBorderBrushCoerceValue(DependencyObject d, object baseValue)
    {
      if (baseValue == null) return Brushes.Transparent;
      else return baseValue;
    }

    /// <summary>
    /// A new size replaces the grid, so every pixel goes back to colorIndex -1 and earlier SetPixel
    /// values are lost.
    /// </summary>
    private static void OnLedXChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      SXDispEx disp = o as SXDispEx;
      disp.CreatePixelInfo((int)e.NewValue, disp.LedY);
      return;
    }

    private static void OnLedYChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      SXDispEx disp = o as SXDispEx;
      disp.CreatePixelInfo(disp.LedX, (int)e.NewValue);
      return;
    }

    /// <summary>
    /// Values of zero or below become 1, so the pixel grid is built with at least one cell per
    /// axis.
    /// </summary>
    private static object OnLedXCoerceValue(DependencyObject d, object baseValue)
    {
      if ((int)baseValue <= 0) return 1;
      else return baseValue;
    }

    private static object OnLedYCoerceValue(DependencyObject d, object baseValue)
    {
      if ((int)baseValue <= 0) return 1;
      else return baseValue;
    }

    private static void OnPixelEnabledExChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      SXDispEx disp = o as SXDispEx;
      disp._enablePixelExChanged = true;
      return;
    }

    /// <summary>
    /// Swaps in the radius and spacing definitions of the new mode; AffectsMeasure then recomputes
    /// the sizes and, if needed, flags a bitmap rebuild.
    /// </summary>
    private static void OnDisplayModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      SXDispEx disp = o as SXDispEx;
      disp._dispMode = disp.GetDispMode((SXDispMode)e.NewValue);
      return;
    }

    /// <summary>
    /// Any set flag leads to CreateMatrixBmp, which sizes the bitmap from _ctrlDim and repaints the
    /// background and every pixel. Clearing the flags afterwards keeps that bitmap across later
    /// renders until another change.
    /// </summary>
    private void ResizeDisplay()
    {
      if (_renderActions.HasFlag(RenderActions.UpdatePixelSize))
      {
        _wrMatrixBmp = CreateMatrixBmp();
      }
      if (_renderActions.HasFlag(RenderActions.UpdateMatrixSize))
      {
        _wrMatrixBmp = CreateMatrixBmp();
      }
      if (_renderActions.HasFlag(RenderActions.UpdateMatrixColor))
      {
        _wrMatrixBmp = CreateMatrixBmp();
      }

      _renderActions = RenderActions.None;
      return;
    }

    private Dimension CalcDimensions(int dispPixelWidth, int dispPixelHeight, ISXDispModeDef dispMode)
    {
      if (dispMode == null) throw new ArgumentNullException("dispMode");

      Dimension dim = new Dimension();
      Size dispControlPixelSize = new Size((double)dispPixelWidth / 1.0, (double)dispPixelHeight / 1.0);	// basis is the pixel-size in inch
      double pixelSpace = (double)dispMode.PixelSpace / 1.0;
      double lineSpace = (double)dispMode.LineSpace / 1.0;
      double charSpace = (double)dispMode.CharSpace / 1.0;

      // Each row holds LedX pixels, each followed by PixelSpace, plus one leading PixelSpace and a
      // Border on both sides. Example: LedX 10, pixel size 4, PixelSpace 1, Border 0 gives 10 * 5
      // + 1 = 51.
      dim.matrixBmpSize.Width = (double)this.LedX * (dispControlPixelSize.Width + pixelSpace) + pixelSpace + 2 * dispMode.Border;
      dim.matrixBmpSize.Height = (double)this.LedY * (dispControlPixelSize.Height + pixelSpace) + pixelSpace + 2 * dispMode.Border;
      if (dispMode.LineSpacePos > 0)
      {
        // Counts the extra gaps between groups of LineSpacePos rows. LedY 16 with LineSpacePos 8
        // gives 16 / 8 - 1 = 1 gap; LedY 17 gives 17 / 8 = 2, since the partial last group also
        // gets a gap before it.
        int lines = this.LedY % dispMode.LineSpacePos == 0 ? this.LedY / dispMode.LineSpacePos - 1 : this.LedY / dispMode.LineSpacePos;
        dim.matrixBmpSize.Height += lineSpace * (double)(lines);
      }
      if (dispMode.CharSpacePos > 0)
      {
        // Gaps between column groups: LedX 10 with CharSpacePos 5 gives (10 - 1) / 5 = 1 gap of
        // CharSpace; LedX 11 gives 2.
        dim.matrixBmpSize.Width += charSpace * (double)((this.LedX - 1) / dispMode.CharSpacePos);
      }

      // BMP_DPI 96 times INCH_PER_UNIT 1/96 is 1, so the pixel size is the unit size truncated,
      // for example 53.0 becomes 53.
      dim.pixelWidthMatrixBmp = (int)(BMP_DPI * dim.matrixBmpSize.Width * INCH_PER_UNIT);
      dim.pixelHeightMatrixBmp = (int)(BMP_DPI * dim.matrixBmpSize.Height * INCH_PER_UNIT);

      dim.ctrlSize.Width = dim.matrixBmpSize.Width + this.BorderThickness.Left + this.BorderThickness.Right;
      dim.ctrlSize.Height = dim.matrixBmpSize.Height + this.BorderThickness.Top + this.BorderThickness.Bottom;

      return dim;
    }
    /// <summary>
    /// Display pixels are squares whose side is twice the mode's PixelRad; a radius of 2 gives 4 by
    /// 4.
    /// </summary>
    private void GetDispPixelSize(int pixelRad, out int dispPixelWidth, out int dispPixelHeight)
    {
      dispPixelWidth = 2 * pixelRad;
      dispPixelHeight = 2 * pixelRad;

      return;
    }

    /// <summary>
    /// Reads its size from _ctrlDim, so it is valid only after a MeasureOverride. The forced
    /// DrawMatrix also clears every dirty flag.
    /// </summary>
    private WriteableBitmap CreateMatrixBmp()
    {
      WriteableBitmap wrBmp = new WriteableBitmap(_ctrlDim.pixelWidthMatrixBmp, _ctrlDim.pixelHeightMatrixBmp, BMP_DPI, BMP_DPI, PixelFormats.Bgr32, null);
      DrawRect(wrBmp, 0, 0, wrBmp.PixelWidth, wrBmp.PixelHeight, this.Background);
      DrawMatrix(wrBmp, true);
      return wrBmp;
    }
    /// <summary>
    /// Walks the grid in the same order and with the same offsets as CalcDimensions and writes each
    /// pixel square straight into the back buffer. forceUpdate paints every pixel; otherwise only
    /// dirty ones are painted.
    /// </summary>
    private void DrawMatrix(WriteableBitmap wrBmp, bool forceUpdate)
    {
      if (wrBmp == null) throw new ArgumentNullException("wrBmp");
      if (wrBmp.PixelWidth != _ctrlDim.pixelWidthMatrixBmp) throw new ArgumentException("wrBmp.PixelWidth");
      if (wrBmp.PixelHeight != _ctrlDim.pixelHeightMatrixBmp) throw new ArgumentException("wrBmp.PixelHeight");

      int pixelWidth, pixelHeight;

      GetDispPixelSize(_dispMode.PixelRad, out pixelWidth, out pixelHeight);

      // Lock grants write access to BackBuffer. Marking the whole bitmap dirty and then unlocking
      // publishes all the writes at once.
      wrBmp.Lock();

      IntPtr backBuff = wrBmp.BackBuffer;
      int backBuffStride = wrBmp.BackBufferStride;

      int xOffset;
      // Offsets start at PixelSpace and step by the pixel size plus PixelSpace. CharSpace is added
      // after every CharSpacePos columns and LineSpace after every LineSpacePos rows; Border is
      // added only when a pixel is drawn.
      int yOffset = _dispMode.PixelSpace;
      for (int y = 0; y < this.LedY; y++)
      {
        xOffset = _dispMode.PixelSpace;
        for (int x = 0; x < this.LedX; x++)
        {
          if (xOffset < 0 || xOffset + pixelWidth >= wrBmp.PixelWidth) throw new ArgumentException("xOffset, pixelWidth");
          if (yOffset < 0 || yOffset + pixelHeight >= wrBmp.PixelHeight) throw new ArgumentException("yOffset, pixelHeight");

          if (_pixelInfo[x, y].dirty || forceUpdate)
          {
            _pixelInfo[x, y].dirty = false;
            // A negative index means the pixel is off and takes Foreground; any other index is
            // looked up in the palette.
            Color color = _pixelInfo[x, y].colorIndex < 0 ? this.Foreground : _colorPalette.GetColor(_pixelInfo[x, y].colorIndex);
            DrawMatrixPixel(backBuff, backBuffStride, xOffset + _dispMode.Border, yOffset + _dispMode.Border, pixelWidth, pixelHeight, color);
          }

          if (_dispMode.CharSpacePos > 0 && ((x + 1) % _dispMode.CharSpacePos) == 0)
          {
            xOffset += _dispMode.CharSpace;
          }
          xOffset += pixelWidth + _dispMode.PixelSpace;
        }

        if (_dispMode.LineSpacePos > 0 && (y + 1) % _dispMode.LineSpacePos == 0)
        {
          yOffset += _dispMode.LineSpace;
        }
        yOffset += pixelHeight + _dispMode.PixelSpace;
      }

      wrBmp.AddDirtyRect(new Int32Rect(0, 0, wrBmp.PixelWidth, wrBmp.PixelHeight));
      wrBmp.Unlock();

      return;
    }

    /// <summary>
    /// Writes directly into the locked Bgr32 back buffer, four bytes per pixel in B, G, R, A order.
    /// The caller must hold the lock and keep the rectangle inside the bitmap.
    /// </summary>
    private unsafe void DrawMatrixPixel(IntPtr backBuff, int backBuffStride, int x, int y, int width, int height, Color color)
    {
      byte* buff;
      int pos;

      buff = (byte*)backBuff.ToPointer();

      for (int i = x; i < x + width; i++)
      {
        for (int j = y; j < y + height; j++)
        {
          // Row j starts at j * stride and column i adds four bytes. With a stride of 212, pixel
          // (3, 2) starts at 2 * 212 + 12 = 436.
          pos = (j * backBuffStride) + i * 4;

          buff[pos] = color.B;
          buff[pos + 1] = color.G;
          buff[pos + 2] = color.R;
          buff[pos + 3] = color.A;
        }
      }

      return;
    }

    /// <summary>
    /// Fills a rectangle through a managed BGRA buffer and WritePixels; the rectangle must lie
    /// completely inside the bitmap. The source stride is width times bytes per pixel, so a width
    /// of 53 at 32 bits gives 212.
    /// </summary>
    private void DrawRect(WriteableBitmap wrBmp, int x, int y, int width, int height, Color color)
    {
      if (wrBmp == null) throw new ArgumentNullException("wrBmp");
      if (x < 0 || x + width > wrBmp.PixelWidth) throw new ArgumentException("x, width");
      if (y < 0 || y + height > wrBmp.PixelHeight) throw new ArgumentException("y, height");

      byte[] data = new byte[4 * width * height];
      byte[] currentColor = new byte[4];

      currentColor[0] = color.B;
      currentColor[1] = color.G;
      currentColor[2] = color.R;
      currentColor[3] = color.A;

      for (int i = 0; i < data.Length; i += 4)
      {
        Array.Copy(currentColor, 0, data, i, 4);
      }

      Int32Rect rect = new Int32Rect(x, y, width, height);
      wrBmp.WritePixels(rect, data, width * wrBmp.Format.BitsPerPixel / 8, 0);

      return;
    }

    /// <summary>
    /// Each cell gets its own PixelInfo object, with colorIndex -1 and dirty false, because the
    /// grid's default element for a class type is null.
    /// </summary>
    private void CreatePixelInfo(int xDispPixel, int yDispPixel)
    {
      _pixelInfo = new Linear2DArray<PixelInfo>(xDispPixel, yDispPixel);

      for (int x = 0; x < _pixelInfo.DimX; x++)
      {
        for (int y = 0; y < _pixelInfo.DimY; y++)
        {
          _pixelInfo[x, y] = new PixelInfo();
        }
      }
      return;
    }

    /// <summary>
    /// Maps each known enum value to a new mode definition; any other value throws
    /// ArgumentException.
    /// </summary>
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
        default:
          throw new ArgumentException("dispMode");
      }
    }

    public void Dispose()
    {
      Dispose(true);
      return;
    }

    /// <summary>
    /// Repeated calls do nothing. Clearing EnableInvalidateVisualTimer keeps LayoutUpdated from
    /// starting the timer again after it is stopped.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          // Dispose managed resources.
          this.EnableInvalidateVisualTimer = false;
          _invalidateVisualTimer.Stop();

          _disposed = true;
        }
      }
      return;
    }

    /// <summary>
    /// Marks the handled event so the press does not continue to route; the flag records that the
    /// press happened on this element.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      _mouseLeftBtnDown = true;
      e.Handled = true;
      return;
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonUp(e);
      // A Click is raised only when the press also happened here and the mouse did not leave in
      // between.
      if (_mouseLeftBtnDown) OnClick();
      _mouseLeftBtnDown = false;
      return;
    }

    /// <summary>
    /// Leaving cancels a pending click, so releasing the button outside the element raises nothing.
    /// </summary>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      _mouseLeftBtnDown = false;

      return;
    }

    /// <summary>
    /// Converts a point in element coordinates to a grid cell by stepping through the same offsets
    /// DrawMatrix uses, with inclusive bounds on each side. A point in a gap leaves the index at
    /// -1, and then nothing changes.
    /// </summary>
    private void TogglePixel(Point pos)
    {
      int mouseX = (int)(pos.X - this.BorderThickness.Left);
      int mouseY = (int)(pos.Y - this.BorderThickness.Top);
      int pixelWidth, pixelHeight;

      GetDispPixelSize(_dispMode.PixelRad, out pixelWidth, out pixelHeight);

      int pixelX = -1;
      int xOffset = _dispMode.PixelSpace;
      for (int x = 0; x < this.LedX; x++)
      {
        if (xOffset < 0 || xOffset + pixelWidth >= _wrMatrixBmp.PixelWidth) throw new ArgumentException("xOffset, pixelWidth");

        int xStart, xEnd;
        xStart = xOffset + _dispMode.Border;
        xEnd = xStart + pixelWidth;

        if (mouseX >= xStart && mouseX <= xEnd)
        {
          pixelX = x;
          break;
        }

        if (_dispMode.CharSpacePos > 0 && ((x + 1) % _dispMode.CharSpacePos) == 0)
        {
          xOffset += _dispMode.CharSpace;
        }
        xOffset += pixelWidth + _dispMode.PixelSpace;
      }

      int pixelY = -1;
      int yOffset = _dispMode.PixelSpace;
      for (int y = 0; y < this.LedY; y++)
      {
        if (yOffset < 0 || yOffset + pixelHeight >= _wrMatrixBmp.PixelHeight) throw new ArgumentException("yOffset, pixelHeight");

        int yStart, yEnd;
        yStart = yOffset + _dispMode.Border;
        yEnd = yStart + pixelWidth;

        if (mouseY >= yStart && mouseY <= yEnd)
        {
          pixelY = y;
          break;
        }

        if (_dispMode.LineSpacePos > 0 && (y + 1) % _dispMode.LineSpacePos == 0)
        {
          yOffset += _dispMode.LineSpace;
        }
        yOffset += pixelHeight + _dispMode.PixelSpace;
      }

      if (pixelX >= 0 && pixelY >= 0)
      {
        // Switches between off (-1) and palette index 1, then marks the cell dirty and requests a
        // render through UpdateDisplay.
        _pixelInfo[pixelX, pixelY].colorIndex = _pixelInfo[pixelX, pixelY].colorIndex < 0 ? 1 : -1;
        _pixelInfo[pixelX, pixelY].dirty = true;
        UpdateDisplay();
      }
    }
  }
}
