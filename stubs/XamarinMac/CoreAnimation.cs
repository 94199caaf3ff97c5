// Stand-in for CoreAnimation and CoreImage of Xamarin.Mac (not served by any registry): a layer that keeps its
// geometry and the animations added to it (nothing is rendered here), and CIFilter by name for the one import.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    public class CAAnimation : NSObject
    {
        public double Duration { get; set; }
        public float RepeatCount { get; set; }
        public bool RemovedOnCompletion { get; set; } = true;
    }

    public class CAPropertyAnimation : CAAnimation
    {
        public string KeyPath { get; set; }
    }

    public class CABasicAnimation : CAPropertyAnimation
    {
        public NSObject From { get; set; }
        public NSObject To { get; set; }
        public NSObject By { get; set; }
        public static CABasicAnimation FromKeyPath(string path) => new CABasicAnimation { KeyPath = path };
    }

    public class CALayer : NSObject
    {
        readonly Dictionary<string, CAAnimation> animations = new Dictionary<string, CAAnimation>();
        /// <summary>
        /// Frame, Bounds and Position are stored apart here. In Core Animation the frame derives
        /// from bounds, position and anchor point, so setting one changes the others.
        /// </summary>
        public CGRect Frame { get; set; }
        public CGRect Bounds { get; set; }
        public CGPoint AnchorPoint { get; set; } = new CGPoint(0.5, 0.5);
        public CGPoint Position { get; set; }
        public CGColor BackgroundColor { get; set; }
        public CGColor BorderColor { get; set; }
        public nfloat BorderWidth { get; set; }
        public nfloat CornerRadius { get; set; }
        public float Opacity { get; set; } = 1;
        public bool MasksToBounds { get; set; }
        public string[] AnimationKeys => new List<string>(animations.Keys).ToArray();
        /// <summary>
        /// The animation itself is stored here, not a copy as Core Animation makes.
        /// </summary>
        public void AddAnimation(CAAnimation animation, string key) => animations[key ?? Guid.NewGuid().ToString()] = animation;
        public void RemoveAnimation(string key) => animations.Remove(key);
        public void RemoveAllAnimations() => animations.Clear();
        public CAAnimation AnimationForKey(string key) => animations.TryGetValue(key, out var a) ? a : null;
    }
}

namespace CoreImage
{
    public class CIFilter : NSObject
    {
        public string Name { get; private set; }
        public static CIFilter FromName(string name) => new CIFilter { Name = name };
    }
}

namespace CoreGraphics
{
    public class CGColor
    {
        public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new[] { red, green, blue, alpha }; }
        public nfloat[] Components { get; }
        public nfloat Alpha => Components[3];
    }

    /// <summary>A drawing context; nothing is drawn here, so its calls change nothing.</summary>
    public class CGContext
    {
        public void SaveState() { }
        public void RestoreState() { }
        public void SetFillColor(CGColor color) { }
        public void SetStrokeColor(CGColor color) { }
        public void FillRect(CGRect rect) { }
    }
}
