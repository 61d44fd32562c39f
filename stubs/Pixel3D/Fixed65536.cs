// Stand-in for the Pixel3D engine's Fixed65536: a fixed point number with 65536 meaning 1.0.

using System;

namespace Pixel3D
{
    /// <summary>
    /// Holds a number as an int scaled by 65536, so 1.5 is stored as 98304, and an int converts by
    /// shifting left 16. Multiplication and division widen to long before shifting back. For
    /// example, 1.5 * 2 is (98304 * 131072) &gt;&gt; 16 = 196608, which is 3. WholePart floors by
    /// an arithmetic shift. WholePartRoundedUp adds 0xffff first, so 1.5 gives 1 and 2
    /// respectively.
    /// </summary>
    public struct Fixed65536 : IComparable<Fixed65536>
    {
        public int value65536;

        public Fixed65536(int value65536)
        {
            this.value65536 = value65536;
        }

        public static implicit operator Fixed65536(int whole)
        {
            return new Fixed65536(whole << 16);
        }

        public static Fixed65536 FromDivision(int numerator, int denominator)
        {
            return new Fixed65536((int)(((long)numerator << 16) / denominator));
        }

        public static Fixed65536 FromPercentage(int percentage)
        {
            return FromDivision(percentage, 100);
        }

        /// <summary>Rounded toward negative infinity.</summary>
        public int WholePart
        {
            get { return value65536 >> 16; }
        }

        public int WholePartRoundedUp
        {
            get { return (value65536 + 0xffff) >> 16; }
        }

        public static Fixed65536 Sqrt(Fixed65536 value)
        {
            return new Fixed65536((int)Math.Sqrt((double)value.value65536 * 65536));
        }

        /// <summary>The angle is in 64ths of a full turn.</summary>
        public static Fixed65536 Sin64thTau(int angle)
        {
            return new Fixed65536((int)Math.Round(Math.Sin(angle * Math.PI / 32) * 65536));
        }

        public static Fixed65536 Cos64thTau(int angle)
        {
            return new Fixed65536((int)Math.Round(Math.Cos(angle * Math.PI / 32) * 65536));
        }

        public static Fixed65536 operator +(Fixed65536 a, Fixed65536 b)
        {
            return new Fixed65536(a.value65536 + b.value65536);
        }

        public static Fixed65536 operator -(Fixed65536 a, Fixed65536 b)
        {
            return new Fixed65536(a.value65536 - b.value65536);
        }

        public static Fixed65536 operator -(Fixed65536 a)
        {
            return new Fixed65536(-a.value65536);
        }

        public static Fixed65536 operator *(Fixed65536 a, Fixed65536 b)
        {
            return new Fixed65536((int)(((long)a.value65536 * b.value65536) >> 16));
        }

        public static Fixed65536 operator /(Fixed65536 a, Fixed65536 b)
        {
            return new Fixed65536((int)(((long)a.value65536 << 16) / b.value65536));
        }

        public static bool operator <(Fixed65536 a, Fixed65536 b)
        {
            return a.value65536 < b.value65536;
        }

        public static bool operator >(Fixed65536 a, Fixed65536 b)
        {
            return a.value65536 > b.value65536;
        }

        public static bool operator <=(Fixed65536 a, Fixed65536 b)
        {
            return a.value65536 <= b.value65536;
        }

        public static bool operator >=(Fixed65536 a, Fixed65536 b)
        {
            return a.value65536 >= b.value65536;
        }

        public static bool operator ==(Fixed65536 a, Fixed65536 b)
        {
            return a.value65536 == b.value65536;
        }

        public static bool operator !=(Fixed65536 a, Fixed65536 b)
        {
            return a.value65536 != b.value65536;
        }

        public int CompareTo(Fixed65536 other)
        {
            return value65536.CompareTo(other.value65536);
        }

        public override bool Equals(object obj)
        {
            return obj is Fixed65536 && ((Fixed65536)obj).value65536 == value65536;
        }

        public override int GetHashCode()
        {
            return value65536;
        }

        public override string ToString()
        {
            return (value65536 / 65536.0).ToString();
        }
    }
}
