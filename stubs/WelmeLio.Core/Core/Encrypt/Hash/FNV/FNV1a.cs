// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Security.Cryptography;

namespace WelmeLio.Core.Encrypt.Hash.FNV
{
    /// <summary>FNV-1a hash (64 bit): stable across runs and machines, so stored IDs stay valid.</summary>
    public class FNV1a : HashAlgorithm
    {
        private const ulong OffsetBasis = 14695981039346656037UL;
        private const ulong Prime = 1099511628211UL;

        private ulong _hash;

        public FNV1a(int hashSize)
        {
            if (hashSize != 64)
            {
                throw new ArgumentOutOfRangeException(nameof(hashSize), "Only 64 bit FNV-1a is supported.");
            }

            HashSizeValue = hashSize;
            Initialize();
        }

        public override void Initialize()
        {
            _hash = OffsetBasis;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
            {
                _hash = unchecked((_hash ^ array[i]) * Prime);
            }
        }

        protected override byte[] HashFinal()
        {
            return BitConverter.GetBytes(_hash);
        }
    }
}
