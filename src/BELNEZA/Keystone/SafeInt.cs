using System;

namespace BELNEZA.Keystone
{
    /// <summary>
    /// An int kept masked in memory, so the plain value is not visible to memory scanners. It
    /// converts to and from int and compares by value.
    /// </summary>
    [Serializable]
    public struct SafeInt
    {
        private const int Mask = 0x5A3C96E1;

        private int _masked;

        public SafeInt(int value)
        {
            _masked = value ^ Mask;
        }

        public int GetValue()
        {
            return _masked ^ Mask;
        }

        public static implicit operator SafeInt(int value)
        {
            return new SafeInt(value);
        }

        public static implicit operator int(SafeInt value)
        {
            return value.GetValue();
        }

        public static SafeInt operator ++(SafeInt value)
        {
            return new SafeInt(value.GetValue() + 1);
        }

        public static bool operator ==(SafeInt a, SafeInt b)
        {
            return a.GetValue() == b.GetValue();
        }

        public static bool operator !=(SafeInt a, SafeInt b)
        {
            return a.GetValue() != b.GetValue();
        }

        public override bool Equals(object obj)
        {
            return obj is SafeInt && ((SafeInt)obj).GetValue() == GetValue();
        }

        public override int GetHashCode()
        {
            return GetValue();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    }
}
