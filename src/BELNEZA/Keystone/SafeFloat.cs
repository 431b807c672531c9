using System;

namespace BELNEZA.Keystone
{
    /// <summary>
    /// A float kept masked in memory (its bits XORed), converting to and from float.
    /// </summary>
    [Serializable]
    public struct SafeFloat
    {
        private const int Mask = 0x3C5A69E1;

        private int _masked;

        public SafeFloat(float value)
        {
            _masked = BitConverter.SingleToInt32Bits(value) ^ Mask;
        }

        public float GetValue()
        {
            return BitConverter.Int32BitsToSingle(_masked ^ Mask);
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    }
}
