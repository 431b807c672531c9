using System;

namespace BELNEZA.Simulation
{
    /// <summary>
    /// A fixed-point number: RawValue holds the value times 4096 (SHIFT_AMOUNT 12 bits of
    /// fraction), so results are the same on every machine.
    /// </summary>
    [Serializable]
    public struct FInt
    {
        public const int SHIFT_AMOUNT = 12;
        public const long One = 1L << SHIFT_AMOUNT;

        public long RawValue;

        public static readonly FInt ZeroF = FInt.Create(0, false);
        public static readonly FInt OneF = FInt.Create(1, true);

        /// <summary>
        /// With useMultiple the value is a whole number and is shifted into place; without it the
        /// value is taken as the raw fixed-point value.
        /// </summary>
        public static FInt Create(long startingValue, bool useMultiple)
        {
            FInt f;
            f.RawValue = useMultiple ? startingValue << SHIFT_AMOUNT : startingValue;
            return f;
        }

        /// <summary>
        /// Rounds to the nearest raw step, halves away from zero.
        /// </summary>
        public static FInt Create(double value)
        {
            FInt f;
            f.RawValue = (long)Math.Round(value * One, MidpointRounding.AwayFromZero);
            return f;
        }

        /// <summary>
        /// The whole part, truncated toward zero, so a value and its negation (a move and its mirror
        /// on the other side of the board) give the same size.
        /// </summary>
        public int IntValue
        {
            get { return (int)(RawValue / One); }
        }

        /// <summary>
        /// The value with its sign flipped.
        /// </summary>
        public FInt Inverse
        {
            get { return FInt.Create(-RawValue, false); }
        }

        public static explicit operator FInt(int src)
        {
            return FInt.Create(src, true);
        }

        public static FInt operator +(FInt a, FInt b)
        {
            return FInt.Create(a.RawValue + b.RawValue, false);
        }

        public static FInt operator -(FInt a, FInt b)
        {
            return FInt.Create(a.RawValue - b.RawValue, false);
        }

        public static FInt operator -(FInt a)
        {
            return FInt.Create(-a.RawValue, false);
        }

        /// <summary>
        /// The product, truncated toward zero as the division is.
        /// </summary>
        public static FInt operator *(FInt a, FInt b)
        {
            return FInt.Create((a.RawValue * b.RawValue) / One, false);
        }

        /// <summary>
        /// Integer division of the shifted dividend, truncated toward zero.
        /// </summary>
        public static FInt operator /(FInt a, FInt b)
        {
            return FInt.Create((a.RawValue << SHIFT_AMOUNT) / b.RawValue, false);
        }

        public static bool operator ==(FInt a, FInt b) { return a.RawValue == b.RawValue; }
        public static bool operator !=(FInt a, FInt b) { return a.RawValue != b.RawValue; }
        public static bool operator >(FInt a, FInt b) { return a.RawValue > b.RawValue; }
        public static bool operator <(FInt a, FInt b) { return a.RawValue < b.RawValue; }
        public static bool operator >=(FInt a, FInt b) { return a.RawValue >= b.RawValue; }
        public static bool operator <=(FInt a, FInt b) { return a.RawValue <= b.RawValue; }

        public static bool operator >=(int a, FInt b) { return (FInt)a >= b; }
        public static bool operator <=(int a, FInt b) { return (FInt)a <= b; }

        public override bool Equals(object obj)
        {
            return obj is FInt && ((FInt)obj).RawValue == RawValue;
        }

        public override int GetHashCode()
        {
            return RawValue.GetHashCode();
        }

        /// <summary>
        /// The raw value, so that hashes built from the text stay exact and the same everywhere.
        /// </summary>
        public override string ToString()
        {
            return RawValue.ToString();
        }
    }

    /// <summary>
    /// Fixed-point helpers for FInt, in integer arithmetic only.
    /// </summary>
    public static class FPoint
    {
        /// <summary>
        /// PI as a raw value: 3.14159 * 4096, rounded.
        /// </summary>
        public static readonly FInt PI = FInt.Create(12868, false);

        public static FInt Abs(FInt f)
        {
            return f.RawValue < 0 ? f.Inverse : f;
        }

        /// <summary>
        /// -1, 0 or 1 as a fixed-point value.
        /// </summary>
        public static FInt Sign(FInt f)
        {
            if (f.RawValue < 0) return FInt.OneF.Inverse;
            if (f.RawValue > 0) return FInt.OneF;
            return FInt.ZeroF;
        }

        /// <summary>
        /// The square root, rounded down to the raw step: the integer square root of the raw value
        /// shifted up once more. A negative input gives zero.
        /// </summary>
        public static FInt Sqrt2(FInt f)
        {
            if (f.RawValue <= 0) return FInt.ZeroF;
            return FInt.Create(ISqrt((ulong)f.RawValue << FInt.SHIFT_AMOUNT), false);
        }

        /// <summary>
        /// Floor of the square root, bit by bit.
        /// </summary>
        private static long ISqrt(ulong n)
        {
            ulong result = 0;
            ulong bit = 1UL << 62;
            while (bit > n) bit >>= 2;
            while (bit != 0)
            {
                if (n >= result + bit)
                {
                    n -= result + bit;
                    result = (result >> 1) + bit;
                }
                else
                {
                    result >>= 1;
                }
                bit >>= 2;
            }
            return (long)result;
        }
    }
}
