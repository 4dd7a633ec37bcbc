/*
 * Draws one colon of the display as two dot shapes, UpperDot and LowerDot, whose fill and opacity
 * switch between an off look and an on look. Each setter of OnBrush, OffBrush, Enable, OffOpacity
 * and OnOpacity stores its value and then calls Show. Show first applies the off brush and off
 * opacity, and when Enable is true it overwrites them with the on values. A change to the
 * Background dependency property is forwarded to the inner OuterGrid through a callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Pelmeto.S302
{
    /// <summary>
    /// Interaction logic for S302Colon.xaml
    /// </summary>
    internal partial class S302Colon : UserControl
    {
        #region class constants

        /// <summary>
        /// These opacity defaults apply until a container assigns OffOpacity or OnOpacity; the off
        /// value dims an unlit colon rather than hiding it.
        /// </summary>
        private const double DIGIT_OFF_OPACITY = 0.3;
        private const double DIGIT_ON_OPACITY = 1.0;

        #endregion class constants

        #region class members

        private Brush _renderBrush;
        private Brush _onBrush;
        private Brush _offBrush;
        private bool _enable;
        private double _offOpacity = DIGIT_OFF_OPACITY;
        private double _onOpacity = DIGIT_ON_OPACITY;
      
        #endregion
        #region AddOwners
        /// <summary>
        /// Green brush used as the first on, off and render brush; it is an instance field, so each
        /// colon gets its own brush object.
        /// </summary>
        private readonly Brush RENDER_BRUSH = new SolidColorBrush(Colors.Green);

        static S302Colon()
        {
            // Registers this type with the Background property, with a default of black, so a
            // later background change reaches OuterGrid through OnBackgroundChanged.
            Control.BackgroundProperty.AddOwner
            (
                typeof(S302Colon),
                new FrameworkPropertyMetadata(
                                              new SolidColorBrush(Color.FromRgb(0, 0, 0)),
                                              new PropertyChangedCallback(OnBackgroundChanged)
                                             )
            );

        }
        #endregion AddOwners


        #region properties

        /// <summary>
        /// The value to show the digit segments
        /// </summary>
        private Brush RenderBrush
        {
            get { return _renderBrush; }
            set
            {
                // Both dots get the same fill and lose their outline, so the fill brush alone sets
                // the colour.
                _renderBrush = value;
                UpperDot.Fill = _renderBrush;
                UpperDot.Stroke = null;
                LowerDot.Fill = _renderBrush;
                LowerDot.Stroke = null;
            }
        }

        /// <summary>
        /// The color in "ON" state
        /// </summary>
        public Brush OnBrush
        {
            get { return _onBrush; }
            set { _onBrush = value; Show(); }
        }

        /// <summary>
        /// The color in "OFF" state
        /// </summary>
        public Brush OffBrush
        {
            get { return _offBrush; }
            set { _offBrush = value; Show(); }
        }

        /// <summary>
        /// The digit is enable (ON) or not (OFF)
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; Show(); }
        }

        public double OffOpacity
        {
            get { return _offOpacity; }
            set { _offOpacity = value; Show(); }
        }

        public double OnOpacity
        {
            get { return _onOpacity; }
            set { _onOpacity = value; Show(); }
        }

        /// <summary>
        /// Index of the digit that this colon follows; it is -1 from the constructor until the
        /// owning display assigns it.
        /// </summary>
        public int Position { get; set; }

        #endregion properties

        #region constructor(s)

        /// <summary>
        /// Constructor.
        /// </summary>
        public S302Colon():
            base()
        {
            // Must run first, because the setters below call Show and RenderBrush, and both touch
            // the dots that the XAML creates.
            InitializeComponent();

            // Initialize members
            RenderBrush = RENDER_BRUSH;
            // Copies the current background once, since the change callback fires only when the
            // value changes later.
            OuterGrid.Background = Background;
            OnBrush = RENDER_BRUSH;
            OffBrush = RENDER_BRUSH;
            Enable = false;
            Position = -1;
        }

        #endregion constructor(s)

        #region private methods
        private static void OnBackgroundChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            S302Colon b = o as S302Colon;

            // If new values are not null
            if (e.NewValue != null)
            {
                // If the Digit is already created, we must update it
                b.OuterGrid.Background = (Brush)e.NewValue;
            }
        }

        private void Show()
        {
            this.RenderBrush = OffBrush;
            this.UpperDot.Opacity = OffOpacity;
            this.LowerDot.Opacity = OffOpacity;
            if (Enable)
            {
                this.RenderBrush = OnBrush;
                this.UpperDot.Opacity = OnOpacity;
                this.LowerDot.Opacity = OnOpacity;
            }
        }
        #endregion private methods
    }
}
