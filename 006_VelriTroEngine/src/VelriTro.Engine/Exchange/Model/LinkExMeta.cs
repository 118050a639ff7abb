/*
 * Stores a sparse map from MetaID to the values for one link. The dictionary is created only when
 * the first value is stored, so Count, enumeration and the getters all handle the empty case.
 * Descriptions, notes and content are strings, ratings are ints, and expiry and last-click values
 * are DateTime. The binary form is a count followed, for each entry, by an int ID and a typed
 * payload; PageNoteSecret is written as an ID with no payload and skipped on read, so secret notes
 * do not survive a round trip. Any other unlisted ID throws FileLoadException in both directions.
 */
namespace VelriTro.Engine.Exchange.Model
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	[Serializable]
	public class LinkExMeta : IEnumerable<MetaID>
	{
		/// <summary>
		/// Null until the first value is stored.
		/// </summary>
		private Dictionary<MetaID, object> _dictData;

		internal LinkExMeta()
		{
		}

		internal LinkExMeta(LinkExMeta linkMetaCopy)
		{
			// Entries go into a new dictionary, so a later SetValue on either copy leaves the
			// other unchanged. An empty source leaves this copy without a dictionary.
			if (linkMetaCopy.Count > 0)
			{
				_dictData = new Dictionary<MetaID, object>();

				foreach (KeyValuePair<MetaID, object> kvp in linkMetaCopy._dictData)
				{
					_dictData[kvp.Key] = kvp.Value;
				}
			}
		}

		public LinkExMeta(BinaryReader binaryReader)
		{
			int nCount = binaryReader.ReadInt32();

			if (nCount > 0)
			{
				_dictData = new Dictionary<MetaID, object>();

				for (; nCount > 0; nCount--)
				{
					// Header
					MetaID metaID = (MetaID)binaryReader.ReadInt32();

					object obj = null;

					switch (metaID)
					{
						case MetaID.SiteDescription:
						case MetaID.PageDescription:
						case MetaID.PageNote:
						case MetaID.PageContent:
							obj = binaryReader.ReadString();
							break;

						case MetaID.SiteRating:
						case MetaID.PageRating:
							obj = binaryReader.ReadInt32();
							break;

						case MetaID.PageExpires:
						case MetaID.PageLastClick:
							{
								long nTicks = binaryReader.ReadInt64();

								// Zero ticks means absent, so a stored DateTime.MinValue is
								// written as 0 and read back as no value.
								if (nTicks != 0L)
								{
									obj = new DateTime(nTicks);
								}
							}
							break;

						case MetaID.PageNoteSecret:
							break;

						default:
							throw new FileLoadException("Unhandled serialization type");
					}

					if (obj != null)
					{
						_dictData[metaID] = obj;
					}
				}
			}
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			// The count includes PageNoteSecret entries, which the reader consumes as bare IDs.
			int nCount = Count;

			binaryWriter.Write(nCount);

			if (nCount > 0)
			{
				foreach (KeyValuePair<MetaID, object> kvp in _dictData)
				{
					// Header
					binaryWriter.Write((int)kvp.Key);

					MetaID metaID = kvp.Key;

					switch (metaID)
					{
						case MetaID.SiteDescription:
						case MetaID.PageDescription:
						case MetaID.PageNote:
						case MetaID.PageContent:
							binaryWriter.Write((string)kvp.Value);
							break;

						case MetaID.SiteRating:
						case MetaID.PageRating:
							// SetValue is generic, so stored types must match these casts: a
							// rating stored as anything but an int throws InvalidCastException
							// here.
							binaryWriter.Write((int)kvp.Value);
							break;

						case MetaID.PageExpires:
						case MetaID.PageLastClick:
							DateTime? nullDate = (DateTime?)kvp.Value;

							binaryWriter.Write(nullDate.HasValue ? nullDate.GetValueOrDefault().Ticks : 0L);
							break;

						case MetaID.PageNoteSecret:
							break;

						default:
							throw new FileLoadException("Unhandled serialization type");
					}
				}
			}
		}

		public IEnumerator<MetaID> GetEnumerator()
		{
			return
				_dictData == null ?
				Enumerable.Empty<MetaID>().GetEnumerator() :
				_dictData.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return
				_dictData == null ?
				Enumerable.Empty<MetaID>().GetEnumerator() :
				_dictData.Keys.GetEnumerator();
		}

		public string this[MetaID valueID]
		{
			// Returns an empty string when the ID is missing or holds a non-string value, such as
			// a rating.
			get => GetValue(valueID, string.Empty);
			set => SetValue(valueID, value);
		}

		public int Count => _dictData == null ? 0 : _dictData.Count;

		public T GetValue<T>(MetaID valueID, T tDefault)
		{
			if (_dictData == null)
			{
				return tDefault;
			}

			object obj = null;

			_dictData.TryGetValue(valueID, out obj);

			// A type mismatch returns the default: GetValue(PageRating, "") yields "" even when
			// rating 3 is stored.
			return obj is T t ? t : tDefault;
		}

		/// <summary>
		/// The factory is called only when no value of type T is found.
		/// </summary>
		public T GetValue<T>(MetaID valueID, Func<T> funcDefault)
		{
			if (_dictData == null)
			{
				return funcDefault();
			}

			object obj = null;

			_dictData.TryGetValue(valueID, out obj);

			return obj is T t ? t : funcDefault();
		}

		/// <summary>
		/// Empty values remove the key, so SetValue(PageNote, "") deletes the note instead of
		/// storing an empty string.
		/// </summary>
		public void SetValue<T>(MetaID valueID, T tTag)
		{
			if (IsEmpty(tTag))
			{
				// Check if null
				_dictData?.Remove(valueID);
				return;
			}

			CheckStorage();

			_dictData[valueID] = tTag;
		}

		/// <summary>
		/// Existing "a" with separator "; " and new text "b" gives "a; b". If the current value is
		/// not a string, it reads as empty and is replaced by "b".
		/// </summary>
		public void AppendValue(MetaID valueID, string tTag, string separator)
		{
			if (IsEmpty(tTag))
			{
				return;
			}

			// Get the current value
			string strTag = GetValue(valueID, () => string.Empty);

			// Append the value
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			CheckStorage();

			sb.Append(strTag);
			if (sb.Length > 0)
			{
				sb.Append(separator);
			}
			sb.Append(tTag);

			_dictData[valueID] = sb.ToString();
		}

		public bool HasValue<T>(MetaID valueID)
		{
			if (_dictData == null)
			{
				return false;
			}

			object obj = null;

			_dictData.TryGetValue(valueID, out obj);

			return obj is T;
		}

		/// <summary>
		/// Incoming values overwrite entries with the same ID, and IDs missing from the source are
		/// kept. The self-check avoids changing the dictionary while enumerating it.
		/// </summary>
		public void AddRange(LinkExMeta linkMeta)
		{
			if (linkMeta._dictData == null)
			{
				return;
			}

			// Don't self copy
			if (this == linkMeta)
			{
				return;
			}

			CheckStorage();

			foreach (KeyValuePair<MetaID, object> kvp in linkMeta._dictData)
			{
				_dictData[kvp.Key] = kvp.Value;
			}
		}

		private void CheckStorage()
		{
			if (_dictData != null)
			{
				return;
			}

			_dictData = new Dictionary<MetaID, object>();
		}

		/// <summary>
		/// Only null and "" count as empty: whitespace strings and value types such as a rating of
		/// 0 are stored.
		/// </summary>
		private bool IsEmpty(object value)
		{
			if (value == null)
			{
				return true;
			}

			string strString = value as string;

			if (strString != null && string.IsNullOrEmpty(strString))
			{
				return true;
			}

			return false;
		}
	}
}
