/*
 * A set of location strings, used by LinkEx for folders and tags, kept sorted with no duplicates
 * under case-insensitive ordinal comparison. It is serialised as an Int32 count followed by each
 * string. The backing list is created only by the first Add, so an empty set holds no list.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace VelriTro.Engine.Exchange.Model
{
	[Serializable]
	public class LinkExLocations : IEnumerable<string>
	{
		List<string> _lstLocations;

		internal LinkExLocations(){}

		internal LinkExLocations(LinkExLocations linkCopy)
		{
			_lstLocations = (linkCopy._lstLocations == null ||
				linkCopy._lstLocations.Count == 0) ? null :
				new List<string>(linkCopy._lstLocations);
		}

		/// <summary>
		/// A count of zero or less leaves the backing list null; entries are taken in stream order.
		/// </summary>
		public LinkExLocations(BinaryReader binaryReader)
		{
			int intItemCount = binaryReader.ReadInt32();
			if(intItemCount > 0)
			{
				_lstLocations = new List<string>(intItemCount);
				for(; intItemCount > 0; intItemCount--)
				{
					_lstLocations.Add(binaryReader.ReadString());
				}
			}
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			int intItemCount = Count;
			binaryWriter.Write(intItemCount);
			if(intItemCount > 0)
			{
				foreach(string strVal in _lstLocations)
				{
					binaryWriter.Write(strVal);
				}
			}
		}

		/// <summary>
		/// Throws IndexOutOfRangeException when nothing has ever been added; otherwise the list
		/// checks bounds.
		/// </summary>
		public string this[int indIndex]
		{
			get
			{
				if(_lstLocations == null)
				{
					throw new IndexOutOfRangeException();
				}

				return _lstLocations[indIndex];
			}
		}

		public int Count
		{
			get
			{
				return _lstLocations == null ? 0 : _lstLocations.Count;
			}
		}

		public IEnumerator<string> GetEnumerator()
		{
			return _lstLocations == null ?
				Enumerable.Empty<string>().GetEnumerator() :
				_lstLocations.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _lstLocations == null ?
				Enumerable.Empty<string>().GetEnumerator() :
				_lstLocations.GetEnumerator();
		}

		/// <summary>
		/// Null or empty strings are ignored. BinarySearch relies on the list being sorted with
		/// OrdinalIgnoreCase and returns the complement of the insertion point on a miss. Example:
		/// with [alpha, gamma], Add("Beta") gets -2, ~(-2) is 1, giving [alpha, Beta, gamma].
		/// Add("ALPHA") then finds index 0 and adds nothing, keeping the first spelling.
		/// </summary>
		public void Add(string strItem)
		{
			if(string.IsNullOrEmpty(strItem))
			{
				return;
			}

			CheckStorage();

			int intIndex = _lstLocations.BinarySearch(strItem,
				StringComparer.OrdinalIgnoreCase);
			if(intIndex < 0)
			{
				intIndex = ~intIndex;
				_lstLocations.Insert(intIndex, strItem);
			}
		}

		public void Add(IEnumerable<string> enumItems)
		{
			if(enumItems == null)
			{
				return;
			}

			foreach(string strItem in enumItems)
			{
				Add(strItem);
			}
		}

		/// <summary>
		/// Empties the set but keeps the allocated list.
		/// </summary>
		public void Clear()
		{
			if(_lstLocations == null)
			{
				return;
			}

			_lstLocations.Clear();
		}

		/// <summary>
		/// Joins entries in sorted order with the separator between them, e.g. [a, b] with "/"
		/// gives a/b; no entries give an empty string.
		/// </summary>
		public string Compile(string strSeperator)
		{
			if(_lstLocations == null)
			{
				return string.Empty;
			}

			StringBuilder stringBuilder = new StringBuilder();
			foreach(string strLocation in _lstLocations)
			{
				if(stringBuilder.Length > 0)
				{
					stringBuilder.Append(strSeperator);
				}

				stringBuilder.Append(strLocation);
			}

			return stringBuilder.ToString();
		}

		void CheckStorage()
		{
			if(_lstLocations != null)
			{
				return;
			}

			_lstLocations = new List<string>();
		}
	}
}
