/*
 * Builds a row of seven-segment digits and colons inside a Grid and exposes them through
 * INumDisplay, so a control unit can light segments and colons and set their colours. RenderCtrl
 * is the central step. It calls CreateDispElements to make DigitNr digits and one colon per
 * ColonPos entry, each taking the current brushes and opacities, then fills a fresh Grid column by
 * column and assigns it to Content. A change to DigitNr or ColonPos rebuilds everything, while
 * brush, background and opacity changes are pushed to the existing elements in _digits and
 * _colons, whose counts the handlers assume equal DigitNr and ColonPos.Length. A left-button press
 * followed by a release over the control raises a Click routed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Pelmeto.S302
{
    /// <summary>
    /// Interaction logic for S302Disp.xaml
    /// </summary>
    [ContentProperty("MyContent")]
    public partial class S302Disp : UserControl, INumDisplay
    {
        #region constants

        /// <summary>
        /// Added to the first digit's height to give the grid height.
        /// </summary>
        private const double GRID_BORDER_HIGHT = 3.0;
        /// <summary>
        /// Width of the empty column placed at each end of the row.
        /// </summary>
        private const double GRID_BORDER_WIDTH = 1.0;
        private const double DIGIT_SPACE = 1; // separate the digits by this pixel value

        #endregion constants
        
        #region class fields

        bool _mouseLeftBtnDown; // set on mouse left button down
        INumCtrlUnit _ctrlUnit;

        #endregion class fields

        #region dependency properties

        public static readonly DependencyProperty MyContentProperty;
        public static readonly DependencyProperty DigitNrProperty;
        public static readonly DependencyProperty ColonPosProperty;

        /// <summary>
        /// Marked as the XAML content property, so text written between the element tags lands here
        /// instead of replacing the Content grid; nothing else in this class reads it.
        /// </summary>
        public string MyContent
        {
            get { return (string)GetValue(MyContentProperty); }
            set { SetValue(MyContentProperty, value); }
        }

        /// <summary>
        /// Number of digits to build, with a default of 3. Any change rebuilds the whole display
        /// with new digit objects, so enable states and segment values set earlier are not carried
        /// over.
        /// </summary>
        public int DigitNr
        {
            get { return (int)GetValue(DigitNrProperty); }
            set { SetValue(DigitNrProperty, value); }
        }

        /// <summary>
        /// Digit indexes after which a colon is drawn, one colon per entry. Only the next entry in
        /// list order is compared with the current digit, so the entries must ascend for every
        /// colon to be placed. An entry that is not a digit index below DigitNr gets a colon object
        /// that never enters the grid. Assigning a different list rebuilds the display.
        /// </summary>
        public ColonPosList ColonPos
        {
            get { return (ColonPosList)GetValue(ColonPosProperty); }
            set { SetValue(ColonPosProperty, value); }
        }

        #endregion dependency properties


        #region dependency properties from S302Digit

        public static readonly DependencyProperty DigitOffOpacityProperty;
        public static readonly DependencyProperty DigitOnOpacityProperty;
        public static readonly DependencyProperty DigitOffProperty;

        public double DigitOffOpacity
        {
            get { return (double)GetValue(DigitOffOpacityProperty); }
            set { SetValue(DigitOffOpacityProperty, value); }
        }

        public double DigitOnOpacity
        {
            get { return (double)GetValue(DigitOnOpacityProperty); }
            set { SetValue(DigitOnOpacityProperty, value); }
        }

        /// <summary>
        /// Brush for unlit segments and unlit colons; the default is white.
        /// </summary>
        public Brush DigitOff
        {
            get { return (Brush)GetValue(DigitOffProperty); }
            set { SetValue(DigitOffProperty, value); }
        }
        #endregion dependency properties from S302Digit

        #region owned dependency properties

        /// <summary>
        /// These reuse the Control and ContentControl identifiers through AddOwner, which gives
        /// this type its own defaults and change callbacks.
        /// </summary>
        public static readonly new DependencyProperty BorderThicknessProperty;
        public static readonly new DependencyProperty BackgroundProperty;
        public static readonly new DependencyProperty ForegroundProperty;
        public static readonly new DependencyProperty ContentProperty;

        #endregion owned dependency properties

        #region routed event ClickEvent
        /// <summary>
        /// The event shares its identifier with Button.ClickEvent, so handlers listening for
        /// Button.Click on ancestors also receive it.
        /// </summary>
        public event RoutedEventHandler Click
        { add     { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); } }

        public static readonly RoutedEvent ClickEvent;
        #endregion routed event ClickEvent

        #region CtrlUnit

        /// <summary>
        /// Setting a unit links it back to this display and gives it a new seven-segment character
        /// generator. Setting null only clears the reference and leaves the previous unit's links
        /// as they were.
        /// </summary>
        public INumCtrlUnit CtrlUnit
        {
            get { return _ctrlUnit; }
            set
            {
                _ctrlUnit = value;
                if (null != _ctrlUnit)
                {
                    _ctrlUnit.NumDisplay = this;
                    _ctrlUnit.NumCharGenerator = new NumChar7SegGenerator();
                }
            }
        }
        #endregion CtrlUnit
        #region constructor(s)

        static S302Disp()
        {
            MyContentProperty = DependencyProperty.Register
                (
                    "MyContent",
                    typeof(String),
                    typeof(S302Disp)
                );

            DigitNrProperty = DependencyProperty.Register
                (
                    "DigitNr",
                    typeof(int),
                    typeof(S302Disp),
                    new FrameworkPropertyMetadata(
                                                  3,
                                                  new PropertyChangedCallback(OnDigitNrChanged)
                                                 )
                );

            ColonPosProperty = DependencyProperty.Register
                (
                    "ColonPos",
                    typeof(ColonPosList),
                    typeof(S302Disp),
                    new FrameworkPropertyMetadata(
                                                  new ColonPosList(),
                                                  new PropertyChangedCallback(OnColonPosChanged)
                                                 )
                );

            DigitOffOpacityProperty = DependencyProperty.Register
            (
                "DigitOffOpacity",
                typeof(double),
                typeof(S302Disp),
                new FrameworkPropertyMetadata(
                                              0.3,
                                              new PropertyChangedCallback(OnDigitOffOpacityChanged)
                                             )
            );

            DigitOnOpacityProperty = DependencyProperty.Register
            (
                "DigitOnOpacity",
                typeof(double),
                typeof(S302Disp),
                new FrameworkPropertyMetadata(
                                              1.0,
                                              new PropertyChangedCallback(OnDigitOnOpacityChanged)
                                             )
            );
            

            DigitOffProperty = DependencyProperty.Register
            (
                "DigitOff",
                typeof(Brush),
                typeof(S302Disp),
                new FrameworkPropertyMetadata(
                                              new SolidColorBrush(Colors.White),
                                              new PropertyChangedCallback(OnDigitOffChanged)
                                             )
            );

            BorderThicknessProperty = Control.BorderThicknessProperty.AddOwner
            (
                    typeof(S302Disp),
                    new FrameworkPropertyMetadata(
                                                  new Thickness(0, 0, 0, 0),
                                                  new PropertyChangedCallback(OnBoarderThicknessChanged)
                                                 )
            );

            BackgroundProperty = Control.BackgroundProperty.AddOwner
                (
                    typeof(S302Disp),
                    new FrameworkPropertyMetadata(
                                                  new SolidColorBrush(Colors.Black),
                                                  new PropertyChangedCallback(OnBackgroundChanged)
                                                 )
                );

            ForegroundProperty = Control.ForegroundProperty.AddOwner
                (
                    typeof(S302Disp),
                    new FrameworkPropertyMetadata(
                                                  null,
                                                  new PropertyChangedCallback(OnForegroundChanged)
                                                 )
                );

            ContentProperty = ContentControl.ContentProperty.AddOwner
                (
                    typeof(S302Disp),
                    new FrameworkPropertyMetadata(
                                                  string.Empty,
                                                  new PropertyChangedCallback(OnContentChanged)
                                                 )
                );

            ClickEvent = Button.ClickEvent.AddOwner(typeof(S302Disp));
            EventManager.RegisterClassHandler(typeof(S302Disp),ClickEvent,new RoutedEventHandler(ClassClickHandler));
        }

        /// <summary>
        /// Elements of the current layout, replaced by each RenderCtrl; the change handlers index
        /// them using DigitNr and ColonPos.Length.
        /// </summary>
        List<S302Digit> _digits = new List<S302Digit>();
        List<S302Colon> _colons = new List<S302Colon>();

        public S302Disp()
        {
            // RenderCtrl needs the XAML parts loaded. It builds the layout here with the default
            // of 3 digits, and it runs again when DigitNr or ColonPos change afterwards.
            InitializeComponent();
            RenderCtrl();
            // Set after RenderCtrl so that OnForegroundChanged pushes white to the digits and
            // colons that already exist; when they were created they took whatever Foreground held
            // at that moment.
            Foreground = new SolidColorBrush(Colors.White);
        }

        #endregion constructor(s)

        #region routed event click Handler

        protected virtual void OnClick()
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

        private static void ClassClickHandler(Object sender, RoutedEventArgs e)
        {
            Object target = e.Source;
        }

        #endregion routed event click Handler

        #region dependency property change handler

        private static void OnContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnDigitNrChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            // Any new count leads to a full rebuild through RenderCtrl.
            if (e.NewValue != null)
                b.RenderCtrl();
        }

        private static void OnColonPosChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            if (e.NewValue != null)
                b.RenderCtrl();
        }

        private static void OnBoarderThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            if (e.NewValue != null)
            {
                // Works by difference, because RenderCtrl already added the old thickness to the
                // size: the old values are subtracted and the new ones added. Example: Left and
                // Right going from 0 to 2 on a width of 100 gives 104.
                Thickness oldThick = (Thickness)e.OldValue;
                Thickness newThick = (Thickness)e.NewValue;

                // remove old thickness
                b.Height -= oldThick.Bottom;
                b.Height -= oldThick.Top;
                b.Width -= oldThick.Left;
                b.Width -= oldThick.Right;

                // add new thickness
                b.Height += newThick.Bottom;
                b.Height += newThick.Top;
                b.Width += newThick.Left;
                b.Width += newThick.Right;
            }
        }

        private static void OnBackgroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            if (e.NewValue != null)
            {
                // The loop bounds come from DigitNr and ColonPos.Length, which equal the list
                // counts after CreateDispElements.
                for (int i = 0; i < b.DigitNr; i++)
                    b._digits[i].Background = b.Background;

                for (int i = 0; i < b.ColonPos.Length; i++)
                    b._colons[i].Background = b.Background;

                // Content holds the grid that RenderCtrl assigned; its Rectangle children are the
                // spacer columns, recoloured here so the gaps match the background.
                Grid outerGrid = (Grid)b.Content;

                outerGrid.Background = b.Background;

                IEnumerable<Rectangle> spaceElems = outerGrid.Children.OfType<Rectangle>();

                foreach (Rectangle r in spaceElems)
                    r.Fill = b.Background;

            }
        }

        private static void OnForegroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            if (e.NewValue != null)
            {
                // If the Digit is already created, we must update it
                if (b._digits.Count > 0)
                {
                    for (int i = 0; i < b.DigitNr; i++)
                        b._digits[i].OnBrush = b.Foreground;
                }

                // If the Digit is already created, we must update it
                if (b._colons.Count > 0)
                {
                    for (int i = 0; i < b.ColonPos.Length; i++)
                        b._colons[i].OnBrush = b.Foreground;
                }


            }
        }

        private static void OnDigitOffChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            // If new values are not null
            if (e.NewValue != null)
            {
                // If the Digit is already created, we must update it
                if (b._digits.Count > 0)
                {
                    for (int i = 0; i < b.DigitNr; i++)
                        b._digits[i].OffBrush = b.DigitOff;
                }

                // If the Digit is already created, we must update it
                if (b._colons.Count > 0)
                {
                    for (int i = 0; i < b.ColonPos.Length; i++)
                        b._colons[i].OffBrush = b.DigitOff;
                }
            }
        }

        private static void OnDigitOffOpacityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            // If new values are not null
            if (e.NewValue != null)
            {
                for (int i = 0; i < b.DigitNr; i++)
                    b._digits[i].OffOpacity = b.DigitOffOpacity;

                for (int i = 0; i < b.ColonPos.Length; i++)
                    b._colons[i].OffOpacity = b.DigitOffOpacity;
            }
        }

        private static void OnDigitOnOpacityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Disp b = o as S302Disp;

            // If new values are not null
            if (e.NewValue != null)
            {
                // OnOpacity is pushed to existing elements here. CreateDispElements sets it on
                // rebuilt elements.
                for (int i = 0; i < b.DigitNr; i++)
                    b._digits[i].OnOpacity = b.DigitOnOpacity;

                for (int i = 0; i < b.ColonPos.Length; i++)
                    b._colons[i].OnOpacity = b.DigitOnOpacity;
            }

        }
        #endregion dependency property change handler

        #region mouse handling

        /// <summary>
        /// Records the press and marks the event handled; the click itself is raised only on the
        /// matching release.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _mouseLeftBtnDown = true;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A release with no recorded press, such as one after the pointer left the control,
            // raises nothing.
            if (_mouseLeftBtnDown)
                OnClick();
            _mouseLeftBtnDown = false;
        }

        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _mouseLeftBtnDown = false;
        }

        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
        }

        protected override void OnPreviewMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);
        }
        #endregion mouse handling

        /// <summary>
        /// Renders the control by setting digits to the right position and 
        /// creating of colons.
        /// This method is called even when control created.
        /// </summary>
        private void RenderCtrl()
        {
            // Counts the columns added so far, which is also the column index for the next child.
            int gridCols = 0; // number of grid columns

            CreateDispElements();

            Grid outerGrid = CreateOuterGrid(); // this grid covers all digits, colons and spaces.

            // The grid width is still 0 here, so Width starts as just the left and right border
            // thickness; the grid's full width is added at the end.
            this.Height = outerGrid.Height;
            this.Height += BorderThickness.Bottom;
            this.Height += BorderThickness.Top;

            this.Width = outerGrid.Width;
            this.Width += BorderThickness.Left;
            this.Width += BorderThickness.Right;

            AddColumn(outerGrid, GRID_BORDER_WIDTH);
            gridCols++;

            // Example: DigitNr 4 with ColonPos [1] gives the columns border 1, digit 0, space 1,
            // digit 1, colon 0, a space as wide as a colon, digit 2, space 1, digit 3, border 1,
            // ten in all.
            int newColonPos = -1; // Some unrealistic position
            // newColonPos starts at -1, so the first call moves it to index 0 and returns the
            // first colon position, or -1 for an empty list, which no digit index matches.
            int colonPos = GetNextColonPos(ref newColonPos);
            for (int i = 0; i < this.DigitNr; i++) // for each digit
            {
                AddDispElem(outerGrid, gridCols, _digits[i]);
                gridCols++;

                // for each colon
                if (i == colonPos) // digit I is followed by a colon?
                {
                    // newColonPos still indexes the colon whose position matched, since
                    // GetNextColonPos advances it only after this colon is placed.
                    AddDispElem(outerGrid, gridCols, _colons[newColonPos]);
                    gridCols++;

                    // Moves to the next colon before adding the spacer; the spacer is added even
                    // when this colon follows the last digit.
                    colonPos = GetNextColonPos(ref newColonPos);

                    // and add a space for the last byte
                    AddSpace(outerGrid, gridCols, _colons[0].Height, _colons[0].Width, Background);
                    gridCols++;
                }
                else if (i != (this.DigitNr - 1)) // last digit no space
                {
                    // add a space for byte I if not the last byte
                    AddSpace(outerGrid, gridCols, _digits[0].Height, DIGIT_SPACE, Background);
                    gridCols++;
                }
            }

            AddColumn(outerGrid, GRID_BORDER_WIDTH);
            gridCols++;

            // Adds the final grid width to the border thickness stored above.
            this.Width += outerGrid.Width;
            this.Content = outerGrid;
        }

        private void CreateDispElements()
        {
            // create the digits
            _digits.Clear();
            // Each new digit takes the current brushes and opacities, so elements built after a
            // property change already show it without the change handlers.
            for (int i = 0; i < DigitNr; i++)
            {
                S302Digit digit = new S302Digit();
                digit.OnBrush = Foreground;
                digit.OffBrush = DigitOff;
                digit.Background = Background;
                digit.OffOpacity = DigitOffOpacity;
                digit.OnOpacity = DigitOnOpacity;
                _digits.Add(digit);
            }

            // create the colons
            _colons.Clear();
            for (int i = 0; i < ColonPos.Length; i++)
            {
                S302Colon colon = new S302Colon();
                colon.OnBrush = Foreground;
                colon.OffBrush = DigitOff;
                colon.Background = Background;
                colon.OffOpacity = DigitOffOpacity;
                colon.OnOpacity = DigitOnOpacity;
                // Position records the digit index that this colon follows; ColonPosition returns
                // it.
                colon.Position = ColonPos[i];
                _colons.Add(colon);
            }
        }

        private Grid CreateOuterGrid()
        {
            Grid grid = new Grid();
            grid.Width = 0;
            // The grid height is the first digit's height plus the border height, or only the
            // border height when DigitNr is 0.
            grid.Height = (_digits.Count > 0)
                        ? _digits[0].Height
                        : 0;
            grid.Height += GRID_BORDER_HIGHT;
            grid.Background = Background;
            grid.HorizontalAlignment = HorizontalAlignment.Right;
            return grid;
        }

        private void AddColumn(Grid grid, double width)
        {
            ColumnDefinition col = new ColumnDefinition();
            col.Width = new GridLength(width);
            grid.ColumnDefinitions.Add(col);
            // The grid's Width keeps the sum of its column widths, which RenderCtrl uses to size
            // the control.
            grid.Width += width;
        }

        private void AddDispElem(Grid grid, int gridCols, UserControl dispElem)
        {
            // Only digits and colons are placed; any other control is ignored and adds no column.
            if ((dispElem is S302Digit)
            || (dispElem is S302Colon))
            {
                AddColumn(grid, dispElem.Width);
                grid.Children.Add(dispElem);
                Grid.SetColumn(dispElem, gridCols);
            }
        }

        private void AddSpace(Grid grid, int gridCols, double height, double width, Brush fill)
        {
            AddColumn(grid, width);
            // Spacer rectangle filled with the given brush, the background in every call here, so
            // the gap blends into the grid.
            Rectangle rect = new Rectangle();
            rect.Height = height;
            rect.Width = width;
            rect.Fill = fill;
            grid.Children.Add(rect);
            Grid.SetColumn(rect, gridCols);
        }
        private int GetNextColonPos(ref int index)
        {
            // Advances the index before reading, so callers start from -1; past the end it returns
            // -1, which matches no digit.
            index++;
            if ((ColonPos.Length > 0)
            && (index < ColonPos.Length))
                return ColonPos[index];
            else
                return -1; // Some unrealistic position
        }

        #region INumDisplay implementation

        public Brush DefaultColor
        {
            // The on colour by default is the control's Foreground.
            get { return Foreground; }
        }

        public int DigitCount
        {
            get { return _digits.Count; } 
        }

        public int ColonCount
        {
            get { return _colons.Count; }
        }

        public int DigitValueSize
        {
            // Reads the segment count from the first digit, so at least one digit must exist or
            // the list indexer throws.
            get { return _digits[0].DigitValSize; }
        }

        public void EnableDigit(int index, bool enable)
        {
            // An index out of range is ignored rather than thrown.
            if ((index >= 0) && (index < _digits.Count))
                _digits[index].Enable = enable;
        }

        public void EnableColon(int index, bool enable)
        {
            if ((index >= 0) && (index < _colons.Count))
                _colons[index].Enable = enable;
        }

        public bool IsDigitEnabled(int index)
        {
            // Returns false for an index out of range instead of throwing.
            return ((index >= 0) && (index < _digits.Count)
                   && _digits[index].Enable);
        }

        public bool IsColonEnabled(int index)
        {
            return ((index >= 0) && (index < _colons.Count)
                   && _colons[index].Enable);
        }

        public void DigitValue(int index, bool[] value, Brush color)
        {
            if (null == value)
                throw new ArgumentNullException("value");

            if (null == color)
                throw new ArgumentNullException("color");

            // The array needs one entry per segment as given by DigitValueSize; with no digits
            // this check itself throws from the list indexer.
            if (value.Length != DigitValueSize)
                throw new ArgumentException("value");

            // The arguments are checked before the index, so a bad array throws even for an index
            // that would be ignored.
            if ((index >= 0) && (index < _digits.Count))
            {
                _digits[index].OnBrush = color;
                _digits[index].DigitValue = value;
            }
        }


        public void ColonColor(int index, Brush color)
        {
            if (null == color)
                throw new ArgumentNullException("color");

            // An index out of range is ignored, but only after the null check.
            if ((index >= 0) && (index < _colons.Count))
                _colons[index].OnBrush = color;
        }

        public int ColonPosition(int index)
        {
            // Returns -1 for an index out of range, the same value used for no colon position.
            if ((index >= 0) && (index < _colons.Count))
                return _colons[index].Position;
            else
                return -1;
        }
        #endregion INumDisplay implementation
    }
}
