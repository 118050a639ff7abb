// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Numerics;
using System.Text;
using WelmeLio.Core.Encrypt.Hash.SimHash.Interfaces;

namespace WelmeLio.Core.Encrypt.Hash.SimHash
{
    /// <summary>Likeness by SimHash: each text gives a 64-bit hash of its pairs of neighbouring letters and digits (case ignored); the share of equal bits is the likeness.</summary>
    public class SimHashAnalyser : IAnalyser
    {
        public float GetLikenessValue(string strOne, string strTwo)
        {
            return 1f - BitOperations.PopCount(ComputeHash(strOne) ^ ComputeHash(strTwo)) / 64f;
        }

        public static ulong ComputeHash(string strText)
        {
            StringBuilder sbClean = new StringBuilder();
            foreach (char chValue in strText ?? string.Empty)
            {
                if (char.IsLetterOrDigit(chValue))
                {
                    sbClean.Append(char.ToLowerInvariant(chValue));
                }
            }

            int[] aiWeights = new int[64];
            int iWidth = sbClean.Length == 1 ? 1 : 2;
            for (int i = 0; i + iWidth <= sbClean.Length; i++)
            {
                ulong ulFeature = HashFeature(sbClean, i, iWidth);
                for (int iBit = 0; iBit < 64; iBit++)
                {
                    aiWeights[iBit] += ((ulFeature >> iBit) & 1) != 0 ? 1 : -1;
                }
            }

            ulong ulHash = 0;
            for (int iBit = 0; iBit < 64; iBit++)
            {
                if (aiWeights[iBit] > 0)
                {
                    ulHash |= 1UL << iBit;
                }
            }

            return ulHash;
        }

        // FNV-1a over the characters, then the MurmurHash3 finaliser so that every bit depends on every character.
        private static ulong HashFeature(StringBuilder sbText, int iStart, int iLength)
        {
            ulong ulHash = 14695981039346656037UL;
            for (int i = iStart; i < iStart + iLength; i++)
            {
                ulHash = (ulHash ^ sbText[i]) * 1099511628211UL;
            }

            ulHash ^= ulHash >> 33;
            ulHash *= 0xff51afd7ed558ccdUL;
            ulHash ^= ulHash >> 33;
            return ulHash;
        }
    }
}
