/*
 * Draws a circular progress indicator: an arc between an inner and an outer circle, with the arc's
 * start angle following Percentage. Changes to Radius or StrokeThickness resize the two circles,
 * and size changes recentre the arc. Each Percentage change animates the arc from the old value to
 * the new one on a background task, which marshals every step to the UI thread through the
 * Dispatcher. Animations are chained through arcUpdateTask so that quick successive changes play
 * one after another instead of overlapping.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaktionslogik für ucProgressBar.xaml
    /// </summary>
    public partial class ucProgressBar : UserControl
    {
        /// <summary>
        /// Tail of the animation chain; a new change is appended to it while it is still running.
        /// </summary>
        Task arcUpdateTask;

        public ucProgressBar()
        {
            InitializeComponent();

            SizeChanged += ucProgressBar_SizeChanged;
            // -90 degrees in radians is the top of the circle, so the arc's end stays there and
            // progress moves only the start angle.
            arc.EndAngle = -90.0 / 180 * Math.PI;
            // Uses integer arithmetic. With the defaults Radius 8 and StrokeThickness 5, inner is
            // 16 - 6/2 = 13 and outer is 16 + 5 = 21.
            inner.Height = inner.Width = Radius * 2 - (StrokeThickness + 1) / 2;
            outer.Height = outer.Width = Radius * 2 + (StrokeThickness);
            // Sets the arc to 0 percent directly, because the Percentage default value never
            // raises OnPercentageChanged.
            setAngle(0, 0);
        }

        void ucProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Centres the arc in the control's actual size, so its position follows layout rather
            // than Radius.
            arc.Center = new Point(ActualWidth / 2.0, (double)ActualHeight / 2.0);
        }

        public int Radius
        {
            set { SetValue(RadiusProperty, value); }
            get { return (int)GetValue(RadiusProperty); }
        }

        public Brush SegmentColor
        {
            set { SetValue(SegmentColorProperty, value); }
            get { return (Brush)GetValue(SegmentColorProperty); }
        }

        public int StrokeThickness
        {
            set { SetValue(StrokeThicknessProperty, value); }
            get { return (int)GetValue(StrokeThicknessProperty); }
        }

        public double Percentage
        {
            set { SetValue(PercentageProperty, value); }
            get { return (double)GetValue(PercentageProperty); }
        }

        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage",
                         typeof(double), typeof(ucProgressBar),
                         new PropertyMetadata((double)0, OnPercentageChanged));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness",
                         typeof(int), typeof(ucProgressBar),
                         new PropertyMetadata((int)5, OnPropertyChanged));

        public static readonly DependencyProperty SegmentColorProperty =
            DependencyProperty.Register("SegmentColor",
                         typeof(Brush), typeof(ucProgressBar),
                         new PropertyMetadata((Brush)new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius",
                         typeof(int), typeof(ucProgressBar),
                         new PropertyMetadata((int)8, OnPropertyChanged));

        private static void OnPercentageChanged(
           DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as ucProgressBar).setAngle((double)args.OldValue, (double)args.NewValue);
        }

        private static void OnPropertyChanged(
           DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ucProgressBar thiz = sender as ucProgressBar;
            // Same sizing as in the constructor, rerun whenever Radius or StrokeThickness changes.
            // SegmentColor has no callback, so it causes no resize.
            thiz.inner.Height = thiz.inner.Width = thiz.Radius * 2 - (thiz.StrokeThickness + 1) / 2;
            thiz.outer.Height = thiz.outer.Width = thiz.Radius * 2 + (thiz.StrokeThickness);
        }

        private double lerp(double value1, double value2, double amount)
        {
            // Amount 0 gives value1 and 1 gives value2; for example lerp(-π/2, 0, 0.5) is -π/4.
            return value1 + (value2 - value1) * amount;
        }

        private void setAngle(double oldPercentage, double newPercentage)
        {
            Action newTask = () =>
            {
                // At exactly 100 the start angle would meet the end angle after a full turn, so it
                // is pulled just short to keep a nearly full arc.
                if (newPercentage == 100.0)
                    newPercentage = 99.999;

                // Percent maps to radians clockwise from the top: 0 gives -π/2, 25 gives 0 and 50
                // gives π/2.
                double start = oldPercentage * 2.0 * Math.PI / 100.0 - Math.PI / 2;
                double end = newPercentage * 2.0 * Math.PI / 100.0 - Math.PI / 2;
                // About eleven interpolation steps, 5 ms apart, from the old angle to the new one.
                for (var i = 0.0; i <= 1.0; i += 0.1)
                {
                    // Invoke is synchronous, so the captured loop variable i is read before the
                    // loop advances it.
                    Dispatcher.Invoke(() =>
                        {
                            double v = lerp(start, end, i);
                            // SmallAngle stays true while the start angle is below π/2, that is,
                            // below 50 percent.
                            arc.SmallAngle = v < Math.PI / 2;
                            arc.StartAngle = v;
                        });
                    System.Threading.Thread.Sleep(5);
                }
            };

            // Queuing behind a running animation keeps the steps in order. Each chained animation
            // starts from its own old percentage, which is where the previous one ends.
            if (arcUpdateTask != null && !arcUpdateTask.IsCompleted)
            {
                arcUpdateTask = arcUpdateTask.ContinueWith(task => newTask());
            }
            else
            {
                arcUpdateTask = new Task(newTask);
                arcUpdateTask.Start();
            }
        }

    }
}
