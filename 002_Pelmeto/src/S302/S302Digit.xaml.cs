/*
 * A WPF user control that draws one seven-segment digit with a dot. The constructor puts the seven
 * XAML segment shapes into _digitElem in the order top, right-up, right-down, bottom, left-down,
 * left-up, middle, so array index i must match the Digit7Segment value for that segment in
 * DigitValue. Each setter for a brush, an opacity or Enable calls UpdateDigit. UpdateDigit either
 * hides everything, or resets all shapes to the off look and then paints the lit ones. Setting
 * DigitValue does not redraw by itself: a new value shows once Enable is set, directly or through
 * AutoEnable, or once another setter redraws.
 */
namespace Pelmeto.S302
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal partial class S302Digit : UserControl
    {
        /// <summary>
        /// Off segments stay faintly visible at 30 percent opacity instead of vanishing.
        /// </summary>
        private const Double DIGIT_OFF_OPACITY = 0.3;
        private const Double DIGIT_ON_OPACITY = 1.0;
        /// <summary>
        /// The on and off brushes both start as this one white brush, so on and off differ only by
        /// opacity until a caller sets new brushes.
        /// </summary>
        private static readonly Brush RENDER_BRUSH = new SolidColorBrush(Color.FromRgb(255, 255, 255));

        /// <summary>
        /// Holds only the seven bar shapes; the dot shape ElemDot is handled on its own.
        /// </summary>
        private DigitElem[] _digitElem = new DigitElem[7];
        private bool[] _digitValue;
        private Brush _onBrush = RENDER_BRUSH;
        private Brush _offBrush = RENDER_BRUSH;
        private double _offOpacity = DIGIT_OFF_OPACITY;
        private double _onOpacity = DIGIT_ON_OPACITY;
        private Boolean _enable;

        static S302Digit()
        {
            // Takes over Background for this type with a black default, plus a callback that
            // copies each new brush onto OuterGrid.
            BackgroundProperty.AddOwner(typeof(S302Digit), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0,0,0)), OnBackgroundChanged));
        }

        /// <summary>
        /// 7-segment member digit
        /// </summary>
        public S302Digit()
        {
            InitializeComponent();
            _digitElem[0] = ElemTop;
            _digitElem[1] = ElemRightUp;
            _digitElem[2] = ElemRightDown;
            _digitElem[3] = ElemBottom;
            _digitElem[4] = ElemLeftDown;
            _digitElem[5] = ElemLeftUp;
            _digitElem[6] = ElemMiddle;
            // The change callback fires only on a change, so the constructor copies the starting
            // Background itself.
            OuterGrid.Background = this.Background;
            // AutoEnable is switched off before DigitValue is assigned, so the all-off value does
            // not turn Enable on. Enable stays false and UpdateDigit hides every element.
            this.AutoEnable = false;
            this.DigitValue = DigitValGenerator.Digit7SegVal(0,0,0,0,0,0,0,0);
            UpdateDigit();
        }

        /// <summary>
        /// Sets the on brush.
        /// </summary>
        public Brush OnBrush
        {
            set
            {
                _onBrush = value;
                UpdateDigit();
            }

            get
            {
                return _onBrush;
            }
        }

        /// <summary>
        /// Sets the off brush.
        /// </summary>
        public Brush OffBrush
	    {
            set
            {
                _offBrush = value;
                UpdateDigit();
            }

            get
            {
                return _offBrush;
            }
	    }

        /// <summary>
        /// Represents 8 element digit matrix
        /// </summary>
        public bool[] DigitValue
        { 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("DigitValue");
                }
                // The length must equal the Digit7Segment member count, because DisplayDigitValue
                // reads index i for each shape and also the Dot index.
                if (value.Length != DigitValSize)
                {
                    throw new ArgumentException("DigitValue");
                }
                _digitValue = value;
                // This is the only path by which assigning DigitValue causes a redraw, through the
                // Enable setter.
                if (AutoEnable)
                {
                    Enable = true;
                }
            }
            get
            {
                return (_digitValue);
            }
        }

        /// <summary>
        /// Digit matrix size.
        /// </summary>
        public int DigitValSize
        {
            // Worked out from the enum again on each read.
            get { return (System.Enum.GetValues(typeof(Digit7Segment)).Length); }
        }

        /// <summary>
        /// Off-Opacity of 7-segment element (inactive pixel).
        /// </summary>
        public double OffOpacity
        {
            set
            {
                _offOpacity = value;
                UpdateDigit();
            }
            get
            {
                return _offOpacity;
            }
        }

        /// <summary>
        /// On-Opacity of 7-segment element (active pixel).
        /// </summary>
        public double OnOpacity
        {
            set
            {
                _onOpacity = value;
                UpdateDigit();
            }
            get
            {
                return _onOpacity;
            }
        }

        /// <summary>
        /// Switch to enable digit or disable digit. No elements will be shown when enable is turned off.
        /// </summary>
        public bool Enable
        {
            set
            {
                _enable = value;
                this.UpdateDigit();
            }
            get
            {
                return (_enable);
            }
        }

        /// <summary>
        /// Digit automatically turns on if true.
        /// </summary>
        public bool AutoEnable
        {
            set;
            get;
        }

        /// <summary>
        /// Updates the digit value.
        /// </summary>
        private void UpdateDigit()
        {
            // When disabled, every shape, the dot included, shows the off brush and off opacity.
            if (Enable)
            {
                this.DisplayDigitValue();
            }
            else
            {
                this.HideElements();
            }
        }

        private static void OnBackgroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Digit s302digit = o as S302Digit;
            // A null brush is ignored, so the grid keeps its previous background.
            if (e.NewValue != null)
            {
                s302digit.OuterGrid.Background = (Brush)e.NewValue;
            }
        }

        /// <summary>
        /// Displays digit value.
        /// </summary>
        private void DisplayDigitValue()
        {
            // Resetting first means any segment that is false in DigitValue keeps the off brush
            // and off opacity.
            this.HideElements();
            // Covers the seven bars only. It assumes Digit7Segment values 0 to 6 follow the same
            // order as the shapes in _digitElem.
            for(int i = 0; i < this._digitElem.Length; i++)
		    {
                if (DigitValue[i])
                {
                    this._digitElem[i].Opacity = this.OnOpacity;
                    this._digitElem[i].Fill = this.OnBrush;
                }
             }
            // Dot.
            if (DigitValue[(int)Digit7Segment.Dot])
            {
                // The dot is lit separately because ElemDot is not part of _digitElem.
                this.SetDot();
            }
        }

        /// <summary>
        /// Hide 7-segment elements and set dot to off state.
        /// </summary>
        private void HideElements()
        {
           for(int i = 0; i < this._digitElem.Length; i++)
		   {
               this._digitElem[i].Fill = OffBrush;
               this._digitElem[i].Opacity = OffOpacity;
               // The outline is cleared on every shape, so neither on nor off segments are drawn
               // with a stroke.
               this._digitElem[i].Stroke = null;
		    }

            ElemDot.Fill = OffBrush;
            ElemDot.Opacity = OffOpacity;
            ElemDot.Stroke = null;
        }

        /// <summary>
        /// Sets dot.
        /// </summary>
        private void SetDot()
        {
            ElemDot.Opacity = this.OnOpacity;
            ElemDot.Fill = this.OnBrush;
        }
  

    } /* End of Class */
} /* End of Namespace */
