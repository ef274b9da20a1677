// Stand-in for Blake2Sharp (Blake2B.ComputeHash, Blake2BConfig): hands the hashing on to the Konscious.Security.Cryptography.Blake2 package.
using Konscious.Security.Cryptography;

namespace Blake2Sharp
{
    public sealed class Blake2BConfig
    {
        public int OutputSizeInBytes { get; set; } = 64;
    }

    public static class Blake2B
    {
        /// <summary>Unkeyed BLAKE2b of data, config.OutputSizeInBytes long.</summary>
        public static byte[] ComputeHash(byte[] data, Blake2BConfig config)
        {
            using var hash = new HMACBlake2B(config.OutputSizeInBytes * 8);
            return hash.ComputeHash(data);
        }
    }
}
