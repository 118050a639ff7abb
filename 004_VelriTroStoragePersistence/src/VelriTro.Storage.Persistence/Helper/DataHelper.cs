/*
 * Extension methods that gzip UTF-8 text into a byte array and unpack it again. Null or empty text
 * compresses to null, and null bytes read back as an empty string. Decompression runs only when
 * the first three bytes equal GZipHeaderBytes, and the check leaves the stream position where it
 * found it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace VelriTro.Storage.Persistence.Helper
{
	internal static class DataHelper
	{
		private static readonly byte[] GZipHeaderBytes = new byte[] { 0x1f, 0x8b, 8 };

		public static byte[] StringToGzipByteArray(this string str)
		{
			if (string.IsNullOrEmpty(str))
				return null;

			using (var msi = new MemoryStream())
			{
				using (var gs = new GZipStream(msi, CompressionMode.Compress))
				{
					var bytes = Encoding.UTF8.GetBytes(str);
					gs.Write(bytes, 0, bytes.Length);
				}

				// ToArray is read after the inner using has disposed the GZipStream, which writes
				// the rest of the compressed bytes, so the array is complete.
				return msi.ToArray();
			}
		}

		public static string GzipByteArrayToString(this byte[] bytes)
		{
			if (bytes == null)
				return string.Empty;

			using (var msi = new MemoryStream(bytes))
			{
				if (msi.IsPossiblyGZippedStream())
				{
					using (var gs = new GZipStream(msi, CompressionMode.Decompress))
					{
						using (var sr = new StreamReader(gs, Encoding.UTF8))
						{
							return sr.ReadToEnd();
						}
					}
				}
			}

			return string.Empty;
		}

		public static bool IsPossiblyGZippedStream(this MemoryStream streamCheck)
		{
			var bytes = new byte[3];
			var readBytes = streamCheck.Read(bytes, 0, bytes.Length);
			// Seeking back by however many bytes were read, including a short read, lets the
			// GZipStream that follows start from the original position.
			streamCheck.Seek(readBytes*-1, SeekOrigin.Current);

			if (readBytes != bytes.Length)
				return false;

			return bytes.SequenceEqual(GZipHeaderBytes);
		}
	}
}
