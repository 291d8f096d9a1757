using System;

namespace MathSupport
{
    /// <summary>
    /// A growable set of bits kept in 64-bit words.
    /// </summary>
    public class BitMask
    {
        protected ulong[] bits;

        public BitMask()
        {
            bits = new ulong[0];
        }

        /// <summary>
        /// Grows the storage so that bit index n is valid, keeping every bit already set.
        /// </summary>
        public void assertSpace(int n)
        {
            int words = (n >> 6) + 1;
            if (words > bits.Length) {
                Array.Resize(ref bits, words);
            }
        }

        /// <summary>
        /// Reads bit i with no range check of its own: the caller has asserted the space.
        /// </summary>
        public bool getUnsafe(int i)
        {
            return (bits[i >> 6] & (1UL << (i & 63))) != 0;
        }

        public void setUnsafe(int i, bool value)
        {
            if (value) {
                bits[i >> 6] |= 1UL << (i & 63);
            } else {
                bits[i >> 6] &= ~(1UL << (i & 63));
            }
        }
    }
}
