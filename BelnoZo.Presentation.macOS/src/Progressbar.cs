/*
 * Draws a circular progress ring whose wedge grows clockwise from the top with Current/Max, or a
 * full gradient disc when indeterminate, and can spin through a layer animation. Current and
 * IsIndeterminate request a redraw only when their value changes. Hollow parts are painted with
 * the enclosing WorkspaceViewCell's background colour rather than cleared, so the view must sit
 * inside one.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using AppKit;
using System;
using DaldeNor;

namespace BelnoZo.Presentation.macOS
{
    [Register("Progressbar")]
    public class Progressbar : NSView
    {
        public float Max { get; set; }

        private float _fltCurrent;
        public float Current
        {
            get
            {
                return _fltCurrent;
            }
            set
            {
                if (_fltCurrent != value)
                {
                    _fltCurrent = value;
                    NeedsDisplay = true;
                }
            }
        }

        private bool _blnIsIndeterminate;
        public bool IsIndeterminate
        {
            get
            {
                return _blnIsIndeterminate;
            }
            set
            {
                if (_blnIsIndeterminate != value)
                {
                    _blnIsIndeterminate = value;
                    NeedsDisplay = true;
                }
            }
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            WorkspaceViewCell view = null;
            NSView check = this.Superview;
            // Walks up the superview chain until it finds a WorkspaceViewCell, whose
            // BackgroundColor (set in its own DrawRect) paints the hollow parts.
            while (view == null)
            {
                view = check as WorkspaceViewCell;
                check = check.Superview;
            }
            NSColor bgColor = view.BackgroundColor;
            NSColor orange;
            if (CurrentEnvironment.CurrentOperatingSystem == DaldeNor.OperatingSystem.MacOs)
            {
                orange = NSColor.Orange;
            }
            else
            {
                orange = this.GetColorFromHex("#FFDAA520");
            }
            var gradientColors = new NSGradient(orange, NSColor.White);
            // Geometry is a fixed 24x24 box centred on (12,12), whatever the view's bounds.
            CGRect m_Rect = CGRect.FromLTRB(
                0,
                0,
                24,
                24);
            CGPoint m_Center = new CGPoint(
                CoreGraphics.RectangleFExtensions.GetMidX(m_Rect),
                CoreGraphics.RectangleFExtensions.GetMidY(m_Rect));

            // With 1, the background disc of radius outer-1 leaves a 1-point orange outline around
            // the ring and inside the hole; with 0 (indeterminate) no outline remains.
            float thickerCircleRadius = IsIndeterminate ? 0 : 1;
            float outerCircleRadius = 10;
            float innerCircleRadius = 6;
            float startAngle = 90;
            float endAngle = 90.001f;
            if(!IsIndeterminate)
            {
                // Simplifies to 450 - 360*Current/Max, wrapped into range: 0.25 gives 360, so the
                // clockwise arc from 90 covers the top-right quarter; 0.5 gives 270, half the
                // disc; 0 gives 450 then 90, an empty wedge.
                endAngle = 360 + (360 - ((Current / Max) * 360)) - 270;
                endAngle = endAngle > 360 ? endAngle - 360 : endAngle;
                // When Current equals Max the formula lands on 90, which would draw nothing, so
                // 90.001 is used instead to sweep an almost full circle.
                endAngle = Math.Abs(Current - Max) < Single.Epsilon ? 90.001f : endAngle;
            }

            orange.SetFill();
            // Painting order builds the ring: orange outer disc, background disc one rim narrower,
            // progress wedge, orange inner disc, then background disc hollowing the centre.
            NSBezierPath backCompleteCircle = new NSBezierPath();
            backCompleteCircle.AppendPathWithArc(m_Center, outerCircleRadius, 0, 359.9999f);
            backCompleteCircle.Fill();

            bgColor.SetFill();
            NSBezierPath backThickerCompleteCircle = new NSBezierPath();
            backThickerCompleteCircle.AppendPathWithArc(m_Center, outerCircleRadius - thickerCircleRadius, 0, 359.9999f);
            backThickerCompleteCircle.Fill();

            orange.SetFill();
            NSBezierPath outerCircle = new NSBezierPath();
            outerCircle.AppendPathWithArc(m_Center, outerCircleRadius, startAngle, endAngle, true);
            // Closing the arc to the centre makes a pie wedge; the inner discs later cut out its
            // middle.
            outerCircle.LineTo(m_Center);
            if (IsIndeterminate)
            {
                gradientColors.DrawInBezierPath(outerCircle, 0);
            }
            else
            {
                outerCircle.Fill();
            }

            NSBezierPath backCompleteCircle2 = new NSBezierPath();
            backCompleteCircle2.AppendPathWithArc(m_Center, innerCircleRadius, 0, 359.9999f);
            backCompleteCircle2.Fill();

            bgColor.SetFill();
            NSBezierPath backThickerCompleteCircle2 = new NSBezierPath();
            backThickerCompleteCircle2.AppendPathWithArc(m_Center, innerCircleRadius - thickerCircleRadius, 0, 359.9999f);
            backThickerCompleteCircle2.Fill();

            base.DrawRect(dirtyRect);
        }

        public void StartSpinning()
        {
            // The flag keeps a second call from stacking another animation on the layer.
            if (!_blnIsSpinning)
            {
                this.WantsLayer = true;
                var frame = this.Layer.Frame;
                // Moving the anchor point to the centre shifts the layer's position, so the frame
                // captured beforehand is reapplied to keep it in place while it spins about its
                // middle.
                this.Layer.AnchorPoint = new CGPoint(0.5, 0.5);
                this.Layer.Frame = new CGRect(frame.Location, this.Layer.Frame.Size);

                // Rotates about z from 2π down to 0 once per second, repeating indefinitely, under
                // the key StopSpinning removes.
                CABasicAnimation rotationAnimation = CABasicAnimation.FromKeyPath("transform.rotation.z");
                rotationAnimation.To = NSNumber.FromFloat(0f);
                rotationAnimation.From = NSNumber.FromFloat((float)(2 * Math.PI));
                rotationAnimation.Duration = 1;
                rotationAnimation.RepeatCount = float.PositiveInfinity;
                this.Layer.AddAnimation(rotationAnimation, "SpinAnimation");
                _blnIsSpinning = true;
            }
        }

        public void StopSpinning()
        {
            if (_blnIsSpinning)
            {
                this.Layer.RemoveAnimation("SpinAnimation");
                _blnIsSpinning = false;
            }
        }

        public Progressbar(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public Progressbar(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        private bool _blnIsSpinning;
    }
}
