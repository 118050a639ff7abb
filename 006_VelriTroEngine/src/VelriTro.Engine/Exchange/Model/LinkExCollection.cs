namespace VelriTro.Engine.Exchange.Model
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;

	public class LinkExCollection : IEnumerable<LinkEx>
	{
		private Action<LinkExCollection> _actionAdd;
		private readonly Dictionary<string, LinkEx> _dictLinks = new Dictionary<string, LinkEx>(StringComparer.OrdinalIgnoreCase);

		public LinkExCollection()
		{
		}

		public LinkExCollection(BinaryReader binaryReader)
		{
			int nCount = binaryReader.ReadInt32();

			for (; nCount > 0; nCount--)
			{
				LinkEx linkEx = new LinkEx(binaryReader);

				// Dictionary.Add throws if the stream holds two URLs that differ only in case.
				_dictLinks.Add(linkEx.PageURL, linkEx);
			}
		}

		public void WriteBinary(BinaryWriter binaryWriter)
		{
			binaryWriter.Write(_dictLinks.Count);

			foreach (KeyValuePair<string, LinkEx> kvp in _dictLinks)
			{
				kvp.Value.WriteBinary(binaryWriter);
			}
		}

		public int Count => _dictLinks.Count;
		public Action<LinkExCollection> ActionAdd { get => _actionAdd; set => _actionAdd = value; }
		/// <summary>
		/// Reading an unknown URL through the indexer creates its record and fires ActionAdd.
		/// </summary>
		public LinkEx this[string strURL] => Add(strURL);

		public IEnumerator<LinkEx> GetEnumerator() => _dictLinks.Values.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _dictLinks.Values.GetEnumerator();

		public byte[] ToBinary()
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
				{
					WriteBinary(binaryWriter);

					return memoryStream.ToArray();
				}
			}
		}

		public static LinkExCollection FromBinary(byte[] abSource)
		{
			using (MemoryStream memoryStream = new MemoryStream(abSource))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					return new LinkExCollection(binaryReader);
				}
			}
		}

		public LinkEx Add(string strPageURL)
		{
			if (!_dictLinks.TryGetValue(strPageURL, out LinkEx linkEx))
			{
				linkEx = new LinkEx(strPageURL);

				_dictLinks.Add(strPageURL, linkEx);

				AfterUpdate();
			}

			return linkEx;
		}

		public LinkEx Add(string strPageURL, out bool bNew)
		{
			bNew = false;

			if (!_dictLinks.TryGetValue(strPageURL, out LinkEx linkEx))
			{
				linkEx = new LinkEx(strPageURL);

				_dictLinks.Add(strPageURL, linkEx);

				bNew = true;

				AfterUpdate();
			}

			return linkEx;
		}

		public void Add(LinkExCollection linkCollection)
		{
			foreach (LinkEx linkEx in linkCollection)
			{
				// Keeps the existing record when a URL is already present. The incoming record is
				// dropped, not merged, and ActionAdd fires once for each entry actually added.
				if (!_dictLinks.TryAdd(linkEx.PageURL, linkEx))
				{
					continue;
				}

				AfterUpdate();
			}
		}

		/// <summary>
		/// Clear does not fire ActionAdd.
		/// </summary>
		public void Clear()
		{
			_dictLinks.Clear();
		}

		private void AfterUpdate()
		{
			_actionAdd?.Invoke(this);
		}
	}
}
