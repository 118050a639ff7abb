/*
 * Password and key helpers built on SHA-256 and AES. CreateSalt supplies a random salt,
 * HashPassword turns password and salt into Base64 text, and ValidatePassword rehashes and
 * compares. HashKey turns a password and salt into a 32-byte key that fits AES-256.
 * EncryptStringToBytes and DecryptStringFromBytes use that key with CBC and PKCS7 padding and keep
 * the random IV in front of the ciphertext. PasswordComplexity scores a password from 0 to 5.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using WelmeLio.Core.Text.Common;

namespace VelriTro.Engine.Helper
{
    public static class IdentityFunctions
    {
        /// <summary>
        /// Length in bytes of the IV that DecryptStringFromBytes reads from the front of the data;
        /// it matches the 16-byte IV, one AES block, that Aes generates.
        /// </summary>
        private const int AesIVSize = 16;

        /// <summary>
        /// The salt must be the one used at hashing time; an ordinal comparison of the two Base64
        /// strings decides the result.
        /// </summary>
        public static bool ValidatePassword(string storedHash, string password, string salt)
        {
            string strHash = HashPassword(password, salt);

            if (storedHash != strHash)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The generator is set to produce 20 to 30 characters with no punctuation.
        /// </summary>
        public static string CreateSalt()
        {
            RandomTextGenerator randomTextGenerator = new RandomTextGenerator();
            randomTextGenerator.MinLength = 20;
            randomTextGenerator.MaxLength = 30;
            randomTextGenerator.IncludePunctuation = false;

            return randomTextGenerator.CreateString();
        }

        /// <summary>
        /// The password and salt are placed between fixed literal markers before hashing. SHA-256
        /// gives 32 bytes, which Base64 turns into a 44-character string.
        /// </summary>
        public static string HashPassword(string password, string salt)
        {
            StringBuilder sbRawData = new StringBuilder();
            sbRawData.Append("-+");
            sbRawData.Append(password);
            sbRawData.Append("#VALMEMEX#");
            sbRawData.Append(salt);
            sbRawData.Append("+-");

            return Convert.ToBase64String(HashString(sbRawData.ToString()));
        }

        /// <summary>
        /// Interleaves salt and password one character at a time, salt first. With salt "ab" and
        /// password "xyz" the hashed text is "-#axbyz#-".
        /// </summary>
        public static byte[] HashKey(string password, string salt)
        {
            StringBuilder sbRawData = new StringBuilder();

            int i = 0;
            int iMax = Math.Max(password.Length, salt.Length);

            sbRawData.Append("-#");
            for (; i < iMax; i++)
            {
                if (i < salt.Length)
                {
                    sbRawData.Append(salt[i]);
                }
                if (i < password.Length)
                {
                    sbRawData.Append(password[i]);
                }
            }
            sbRawData.Append("#-");

            return HashString(sbRawData.ToString());
        }

        static byte[] HashString(string rawData)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(rawData);

                return sha256.ComputeHash(bytes);
            }
        }

        /// <summary>
        /// The output is the 16-byte IV followed by the ciphertext, which is the layout
        /// DecryptStringFromBytes expects.
        /// </summary>
        public static byte[] EncryptStringToBytes(string plainText, byte[] key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                byte[] iv = aesAlg.IV;

                // Set the key
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                using (var msEncrypt = new MemoryStream())
                {
                    msEncrypt.Write(iv, 0, iv.Length); // Prepend IV for decryption

                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(key, aesAlg.IV), CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText); // Write plaintext
                        }

                        // This runs after the StreamWriter is disposed, which flushes the
                        // CryptoStream so the final padded block is already in msEncrypt. ToArray
                        // still works on a closed MemoryStream.
                        return msEncrypt.ToArray(); // Return encrypted bytes
                    }
                }
            }
        }

        public static string DecryptStringFromBytes(byte[] cipherText, byte[] key)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    byte[] ivs = new byte[AesIVSize];

                    // The first 16 bytes are the IV; the CryptoStream then reads the rest of
                    // msDecrypt as ciphertext.
                    msDecrypt.Read(ivs, 0, AesIVSize); // Read IV from beginning

                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(key, ivs), CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            return srDecrypt.ReadToEnd(); // Return decrypted string
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives one point each for reaching minLength and for containing an uppercase letter, a
        /// lowercase letter, a digit and a non-alphanumeric character (spaces count). For example,
        /// "Abc12345" scores 4: length, upper, lower and digit.
        /// </summary>
        public static int PasswordComplexity(string password, int minLength = 8)
        {
            if (string.IsNullOrEmpty(password))
                return 0;

            int score = 0;

            bool hasUpper = password.Any(char.IsUpper);
            bool hasLower = password.Any(char.IsLower);
            bool hasSymbol = password.Any(ch => !char.IsLetterOrDigit(ch));
            bool hasDigit = password.Any(char.IsDigit);

            if (password.Length >= minLength)
                score += 1;

            if (hasUpper)
                score += 1;

            if (hasLower)
                score += 1;

            if (hasDigit)
                score += 1;

            if (hasSymbol)
                score += 1;

            return score;
        }
    }
}
