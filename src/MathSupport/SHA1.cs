using System;
using System.Security.Cryptography;

namespace MathSupport
{
    /// <summary>
    /// SHA-1 message digest as init, update and finish; the hashing itself is .NET's own.
    /// </summary>
    public class SHA1
    {
        protected IncrementalHash hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);
        protected bool started;

        public void init()
        {
            if (started) {
                hash.GetHashAndReset();
                started = false;
            }
        }

        public void update(byte[] data)
        {
            hash.AppendData(data);
            started = true;
        }

        /// <summary>
        /// The 20-byte digest; the object is then ready for init() again.
        /// </summary>
        public byte[] finish()
        {
            started = false;
            return hash.GetHashAndReset();
        }

        public static string digestToString(byte[] digest)
        {
            return Convert.ToHexStringLower(digest);
        }
    }
}
