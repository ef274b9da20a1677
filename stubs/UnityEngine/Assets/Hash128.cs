// Stand-in for UnityEngine.Hash128: 128 bits read from and written as 32 hex digits.
using System;

namespace UnityEngine
{
    public struct Hash128
    {
        ulong hi, lo;

        /// <summary>Reads up to 32 hex digits; what is missing or not hex stays zero.</summary>
        public static Hash128 Parse(string hashString)
        {
            var h = new Hash128();
            for (int i = 0; hashString != null && i < 32 && i < hashString.Length && Uri.IsHexDigit(hashString[i]); i++)
            {
                ulong d = (ulong)Uri.FromHex(hashString[i]);
                if (i < 16) h.hi |= d << (60 - 4 * i); else h.lo |= d << (60 - 4 * (i - 16));
            }
            return h;
        }

        public bool isValid => hi != 0 || lo != 0;
        public override string ToString() => hi.ToString("x16") + lo.ToString("x16");
    }
}
