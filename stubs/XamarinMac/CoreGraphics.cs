// Stand-in for CoreGraphics of Xamarin.Mac and its native float System.nfloat (not served by any registry):
// CGRect, CGSize and CGPoint as plain value types, and nfloat as a double (its size on 64-bit macOS).
// nuint.Parse, which Xamarin's own nuint has, is given to the C# native nuint as an extension.
using System;
using System.Globalization;

namespace System
{
    public readonly struct nfloat : IComparable<nfloat>, IEquatable<nfloat>
    {
        readonly double v;
        public nfloat(double v) { this.v = v; }
        public static readonly nfloat MaxValue = new nfloat(double.MaxValue);
        public static readonly nfloat MinValue = new nfloat(double.MinValue);

        public static implicit operator nfloat(int v) => new nfloat(v);
        public static implicit operator nfloat(long v) => new nfloat(v);
        public static implicit operator nfloat(float v) => new nfloat(v);
        public static explicit operator nfloat(double v) => new nfloat(v);
        public static implicit operator double(nfloat v) => v.v;
        public static explicit operator float(nfloat v) => (float)v.v;
        public static explicit operator int(nfloat v) => (int)v.v;

        public static nfloat operator +(nfloat a, nfloat b) => new nfloat(a.v + b.v);
        public static nfloat operator -(nfloat a, nfloat b) => new nfloat(a.v - b.v);
        public static nfloat operator *(nfloat a, nfloat b) => new nfloat(a.v * b.v);
        public static nfloat operator /(nfloat a, nfloat b) => new nfloat(a.v / b.v);
        public static nfloat operator -(nfloat a) => new nfloat(-a.v);
        public static bool operator <(nfloat a, nfloat b) => a.v < b.v;
        public static bool operator >(nfloat a, nfloat b) => a.v > b.v;
        public static bool operator <=(nfloat a, nfloat b) => a.v <= b.v;
        public static bool operator >=(nfloat a, nfloat b) => a.v >= b.v;
        public static bool operator ==(nfloat a, nfloat b) => a.v == b.v;
        public static bool operator !=(nfloat a, nfloat b) => a.v != b.v;

        public int CompareTo(nfloat other) => v.CompareTo(other.v);
        public bool Equals(nfloat other) => v == other.v;
        public override bool Equals(object obj) => obj is nfloat f && Equals(f);
        public override int GetHashCode() => v.GetHashCode();
        public override string ToString() => v.ToString(CultureInfo.CurrentCulture);
    }

    public static class NativeIntegerParsing
    {
        extension(nuint)
        {
            public static nuint Parse(string s) => (nuint)ulong.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}

namespace CoreGraphics
{
    public struct CGPoint
    {
        public nfloat X, Y;
        public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
        public CGPoint(double x, double y) { X = (nfloat)x; Y = (nfloat)y; }
        public static readonly CGPoint Empty = new CGPoint();
        public override string ToString() => "{" + X + ", " + Y + "}";
    }

    public struct CGSize
    {
        public nfloat Width, Height;
        public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
        public CGSize(double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }
        public static readonly CGSize Empty = new CGSize();
        public override string ToString() => "{" + Width + ", " + Height + "}";
    }

    public struct CGRect
    {
        public CGPoint Location;
        public CGSize Size;

        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { Location = new CGPoint(x, y); Size = new CGSize(width, height); }
        public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }
        public CGRect(CGPoint location, CGSize size) { Location = location; Size = size; }

        public static readonly CGRect Empty = new CGRect();
        public static CGRect FromLTRB(nfloat left, nfloat top, nfloat right, nfloat bottom) => new CGRect(left, top, right - left, bottom - top);

        public nfloat X { get => Location.X; set => Location.X = value; }
        public nfloat Y { get => Location.Y; set => Location.Y = value; }
        public nfloat Width { get => Size.Width; set => Size.Width = value; }
        public nfloat Height { get => Size.Height; set => Size.Height = value; }
        public nfloat Left => X;
        public nfloat Top => Y;
        public nfloat Right => X + Width;
        public nfloat Bottom => Y + Height;
        /// <summary>
        /// These read the stored fields as they are, whereas Core Graphics standardizes the
        /// rectangle first. With a negative width, GetMinX gives the right edge and GetMaxX the
        /// left: X 10 with width -4 gives min 10 and max 6.
        /// </summary>
        public nfloat GetMinX() => X;
        public nfloat GetMinY() => Y;
        public nfloat GetMaxX() => X + Width;
        public nfloat GetMaxY() => Y + Height;
        public nfloat GetMidX() => X + Width / 2;
        public nfloat GetMidY() => Y + Height / 2;

        public bool Contains(CGPoint p) => p.X >= X && p.X < X + Width && p.Y >= Y && p.Y < Y + Height;

        /// <summary>
        /// A result with a negative width or height is returned as it is, so width 4 inset by 3
        /// gives -2. CGRectInset returns the null rectangle in that case.
        /// </summary>
        public CGRect Inset(nfloat dx, nfloat dy) => new CGRect(X + dx, Y + dy, Width - 2 * dx, Height - 2 * dy);

        public override string ToString() => "{" + Location + ", " + Size + "}";
    }

    /// <summary>Conversions between System.Drawing's RectangleF and CGRect.</summary>
    public static class RectangleFExtensions
    {
        public static CGRect ToCGRect(this System.Drawing.RectangleF rect) => new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
        public static nfloat GetMidX(CGRect rect) => rect.GetMidX();
        public static nfloat GetMidY(CGRect rect) => rect.GetMidY();
        public static System.Drawing.RectangleF ToRectangleF(this CGRect rect) => new System.Drawing.RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
    }
}
