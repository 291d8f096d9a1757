using System;

namespace MathSupport
{
    /// <summary>
    /// A growable set of bits kept in 32-bit words.
    /// </summary>
    public class BitMask32
    {
        protected uint[] bits;

        public BitMask32()
        {
            bits = new uint[0];
        }

        /// <summary>
        /// Grows the storage so that bit index n is valid, keeping every bit already set.
        /// </summary>
        public void assertSpace(int n)
        {
            int words = (n >> 5) + 1;
            if (words > bits.Length) {
                Array.Resize(ref bits, words);
            }
        }

        /// <summary>
        /// Reads bit i with no range check of its own: the caller has asserted the space.
        /// </summary>
        public bool getUnsafe(int i)
        {
            return (bits[i >> 5] & (1U << (i & 31))) != 0;
        }

        public void setUnsafe(int i, bool value)
        {
            if (value) {
                bits[i >> 5] |= 1U << (i & 31);
            } else {
                bits[i >> 5] &= ~(1U << (i & 31));
            }
        }
    }
}
