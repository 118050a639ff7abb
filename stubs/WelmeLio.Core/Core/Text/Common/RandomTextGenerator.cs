// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>Random text (for salts and the like) from a cryptographic source: letters and digits, optionally punctuation.</summary>
    public class RandomTextGenerator
    {
        private const string LETTERS_DIGITS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private const string PUNCTUATION = "!#$%&()*+,-./:;<=>?@[]^_{|}~";

        public int MinLength { get; set; } = 8;

        public int MaxLength { get; set; } = 16;

        public bool IncludePunctuation { get; set; } = true;

        /// <summary>A string of a random length between MinLength and MaxLength (inclusive).</summary>
        public string CreateString()
        {
            int iMin = Math.Max(0, Math.Min(MinLength, MaxLength));
            int iMax = Math.Max(iMin, MaxLength);
            int iLength = RandomNumberGenerator.GetInt32(iMin, iMax + 1);

            string strAlphabet = IncludePunctuation ? LETTERS_DIGITS + PUNCTUATION : LETTERS_DIGITS;
            StringBuilder sbText = new StringBuilder(iLength);
            for (int i = 0; i < iLength; i++)
            {
                sbText.Append(strAlphabet[RandomNumberGenerator.GetInt32(strAlphabet.Length)]);
            }

            return sbText.ToString();
        }
    }
}
