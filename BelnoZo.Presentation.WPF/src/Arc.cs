using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Circle segment of the progress ring (written for the build from ucProgressBar, its caller: the tree has
    /// none). Drawn clockwise from EndAngle to StartAngle (radians, 0 = right) around Center; the radius is the
    /// distance from Center to the nearer edge less half the stroke. SmallAngle draws the short way round.
    /// </summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty CenterProperty = Register("Center", typeof(Point), new Point());
        public static readonly DependencyProperty StartAngleProperty = Register("StartAngle", typeof(double), 0.0);
        public static readonly DependencyProperty EndAngleProperty = Register("EndAngle", typeof(double), 0.0);
        public static readonly DependencyProperty SmallAngleProperty = Register("SmallAngle", typeof(bool), true);

        private static DependencyProperty Register(string pName, Type pType, object pDefault)
        {
            return DependencyProperty.Register(pName, pType, typeof(Arc),
                new FrameworkPropertyMetadata(pDefault, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public Point Center { get { return (Point)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }

        public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }

        public double EndAngle { get { return (double)GetValue(EndAngleProperty); } set { SetValue(EndAngleProperty, value); } }

        public bool SmallAngle { get { return (bool)GetValue(SmallAngleProperty); } set { SetValue(SmallAngleProperty, value); } }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double dblRadius = Math.Max(0, Math.Min(Center.X, Center.Y) - StrokeThickness / 2);
                Point ptFrom = new Point(Center.X + dblRadius * Math.Cos(EndAngle), Center.Y + dblRadius * Math.Sin(EndAngle));
                Point ptTo = new Point(Center.X + dblRadius * Math.Cos(StartAngle), Center.Y + dblRadius * Math.Sin(StartAngle));
                var geoArc = new StreamGeometry();
                using (StreamGeometryContext ctx = geoArc.Open())
                {
                    ctx.BeginFigure(ptFrom, false, false);
                    ctx.ArcTo(ptTo, new Size(dblRadius, dblRadius), 0, !SmallAngle, SweepDirection.Clockwise, true, false);
                }
                geoArc.Freeze();
                return geoArc;
            }
        }
    }
}
