/*
 * Reads a Firefox bookmarks store and adds every link with a valid URL to the buffer target. Each
 * link gets its title as the name, the folder path and tag names found by its ID, and a
 * description taken from its attributes. Process opens the store, fills the buffer, and disposes
 * the store in a finally block, even when reading throws.
 */
namespace VelriTro.Engine.Exchange.Import.Source
{
	using System.Collections.Generic;
	using WelmeLio.Core.Architecture.Interface;
	using WelmeLio.Core.WEB.Common;
	using WelmeLio.Core.WEB.Location;
	using VelriTro.Engine.Exchange.Import.Interfaces;
	using VelriTro.Engine.Exchange.Model;
	using VelriTro.Storage.FireFox.Contract.Model;
	using VelriTro.Storage.FireFox.Persistence;

	public class SourceFirefox : ISource
	{
		private readonly IBufferTarget _bufferTarget;
		private readonly string _strFilePath;
		private FirefoxStorage _firefoxStorage;

		public SourceFirefox(IBufferTarget bufferTarget, string filePath)
		{
			_bufferTarget = bufferTarget;
			_strFilePath = filePath;
		}

		public void Process(IMonitor monitor)
		{
			try
			{
				OnStartImport(monitor);

				OnProcess(monitor);
			}
			finally
			{
				OnFinishedImport(monitor);
			}
		}

		protected internal virtual void OnStartImport(IMonitor monitor)
		{
			_firefoxStorage = FirefoxStorage.Open(_strFilePath);
		}

		protected internal virtual void OnProcess(IMonitor monitor)
		{
			foreach (FirefoxLink firefoxLink in _firefoxStorage.Links.FetchAll())
			{
				if (URLHelper.IsValidURL(firefoxLink.URL))
				{
					// Parse
					Url url = new Url(firefoxLink.URL, "http");

					// Add
					LinkEx linkEx = _bufferTarget.AddLink(url);

					linkEx.Name = firefoxLink.Title;
					// The folder and tag lookups both use the Firefox link ID, so each link
					// carries its own folder and its own tags.
					linkEx.Folders.Add(_firefoxStorage.Folders.GetPath(firefoxLink.ID));
					linkEx.Tags.Add(_firefoxStorage.Tags.FetchNames(firefoxLink.ID));

					// Attributes
					ProcessAttributes(linkEx, _firefoxStorage.Attributes.Fetch(firefoxLink.ID));
				}
			}
		}

		protected internal virtual void OnFinishedImport(IMonitor monitor)
		{
			if (_firefoxStorage != null)
			{
				_firefoxStorage.Dispose();
				_firefoxStorage = null;
			}
		}

		/// <summary>
		/// Keeps only an attribute named exactly "description" with a non-empty value, stored as
		/// PageDescription. If several match, the last one wins, and all other attributes are
		/// ignored.
		/// </summary>
		private void ProcessAttributes(LinkEx linkEx, IEnumerable<FirefoxAttribute> enumAttributes)
		{
			foreach (FirefoxAttribute firefoxAttribute in enumAttributes)
			{
				if (!string.IsNullOrEmpty(firefoxAttribute.Value))
				{
					if (firefoxAttribute.Name == "description")
					{
						linkEx.MetaData.SetValue(MetaID.PageDescription, firefoxAttribute.Value);
					}
				}
			}
		}
	}
}
