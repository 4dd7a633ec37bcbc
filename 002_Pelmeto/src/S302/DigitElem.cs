/*
 * Draws one bar of a seven-segment digit as a WPF Shape. The ElemPos dependency property picks
 * which bar it is. DefiningGeometry asks DrawGeometry for the shape, which gives Top, Bottom and
 * Middle one flat hexagon and gives the four side positions one upright hexagon. Both hexagons sit
 * at the origin, in a 10 by 2.5 or 2.5 by 10 box, so where the bar appears in the digit depends on
 * how the element is laid out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Pelmeto.S302
{
    internal class DigitElem : Shape
    {
        #region private attributes

        /// <summary>
        /// Members are numbered from 1, so this enum's default value 0 matches no member, and there
        /// is no Dot member as Digit7Segment has.
        /// </summary>
        public enum DigitElemPos
        {
            Top = 1,
            RightUp,
            RightDown,
            Bottom,
            LeftDown,
            LeftUp,
            Middle
        }

        /// <summary>
        /// Registered with Top as the default, so an element whose ElemPos is never set draws the
        /// flat horizontal bar.
        /// </summary>
        public static readonly DependencyProperty ElemPosProperty 
            = DependencyProperty.Register("ElemPos", typeof(DigitElemPos), typeof(DigitElem),
                                          new FrameworkPropertyMetadata(DigitElemPos.Top));
        
        #endregion

        #region Public Methods

        public DigitElemPos ElemPos
        {
            get { return (DigitElemPos)GetValue(ElemPosProperty); }
            set { SetValue(ElemPosProperty, value); }
        }
        #endregion

        #region Shape
        /// <summary>
        /// Builds a new geometry on every read and freezes it, which makes it read-only so WPF need
        /// not track changes to it.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                Geometry geom = DrawGeometry();
                geom.Freeze();
                return geom;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// ElemPos must be one of the seven named members; any other value, such as a cast 0,
        /// reaches the null return and the Freeze call in DefiningGeometry then throws.
        /// </summary>
        private Geometry DrawGeometry()
        {
            switch (ElemPos)
            {
                case DigitElemPos.Top:
                    return TopGeometry();
                case DigitElemPos.RightUp:
                    return RightUpGeometry();
                case DigitElemPos.RightDown:
                    return RightDownGeometry();
                case DigitElemPos.Bottom:
                    return BottomGeometry();
                case DigitElemPos.LeftDown:
                    return LeftDownGemetry();
                case DigitElemPos.LeftUp:
                    return LeftUpGeometry();
                case DigitElemPos.Middle:
                    return MiddleGeometry();
            }
            return null;
        }

        /// <summary>
        /// Top, Bottom and Middle return identical shapes; nothing here offsets a bar by its
        /// position.
        /// </summary>
        private Geometry TopGeometry()
        {
            return HorizontalElement();
        }

        private Geometry RightUpGeometry()
        {
            return VerticalElement();
        }

        private Geometry RightDownGeometry()
        {
            return VerticalElement();
        }

        private Geometry BottomGeometry()
        {
            return HorizontalElement();
        }

        private Geometry LeftDownGemetry()
        {
            return VerticalElement();
        }

        private Geometry LeftUpGeometry()
        {
            return VerticalElement();
        }

        private Geometry MiddleGeometry()
        {
            return HorizontalElement();
        }

        /// <summary>
        /// Closed six-sided bar, 10 long and 2.5 thick. It starts at (1.25, 2.5) on the lower edge,
        /// goes to the left tip (0, 1.25), runs along the top from x 1.25 to 8.75, goes to the
        /// right tip (10, 1.25) and comes back along the bottom. The tips are cut in by 1.25, half
        /// the thickness, so the slanted edges lie at 45 degrees.
        /// </summary>
        private Geometry HorizontalElement()
        {
            PathGeometry pathGeometry = new PathGeometry();

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new Point(1.25, 2.5);
            pathFigure.Segments.Add(new LineSegment(new Point(0, 1.25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(1.25, 0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(8.75, 0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(10, 1.25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(8.75, 2.5), true));

            pathFigure.IsClosed = true;
            pathGeometry.Figures.Add(pathFigure);

            return pathGeometry;
        }

        /// <summary>
        /// The same bar turned upright: 2.5 wide and 10 tall, with tips at (1.25, 0) and (1.25,
        /// 10).
        /// </summary>
        private Geometry VerticalElement()
        {
            PathGeometry pathGeometry = new PathGeometry();

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new Point(0, 1.25); 
            pathFigure.Segments.Add(new LineSegment(new Point(1.25, 0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(2.5, 1.25), true));
            pathFigure.Segments.Add(new LineSegment(new Point(2.5, 8.75), true));
            pathFigure.Segments.Add(new LineSegment(new Point(1.25, 10), true));
            pathFigure.Segments.Add(new LineSegment(new Point(0, 8.75), true));

            pathFigure.IsClosed = true;
            pathGeometry.Figures.Add(pathFigure);

            return pathGeometry;
        }
        #endregion
    }
}
