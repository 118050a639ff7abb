/*
 * Finds links in Outlook mail by running each message body through the inherited text parser.
 * Start-up creates the Outlook application and its MAPI namespace. Processing resolves the
 * configured folder path and walks its mail items, and its subfolders too when recursion is on.
 * The source passes itself to the parser, so Name and OffsetPath reflect the message and folder
 * being parsed at that moment. Cleanup disposes the namespace, then the application, and closes
 * the parser.
 */
namespace VelriTro.Engine.Exchange.Import.Source
{
	using System;
	using System.IO;
	using WelmeLio.Core.Architecture.Interface;
	using WelmeLio.Windows.COMWrapper.Outlook;
	using VelriTro.Engine.Exchange.Common;
	using VelriTro.Engine.Exchange.Import.Interfaces;

	public class SourceOutlook : SourceText
	{
		private readonly string _strFolderPath;
		private readonly bool _bRecurse;
		private Application _appOutlook;
		private NameSpace _nameSpaceMAPI;
		private readonly PathTracker _pathTracker = new PathTracker();
		private string _emailName = string.Empty;

		public SourceOutlook(IParserText parserText, string strPathImport, bool bRecurse) : base(parserText)
		{
			_strFolderPath = strPathImport;
			_bRecurse = bRecurse;
		}

		public override string Name => _emailName;
		public override string OffsetPath => _pathTracker.CurrentPath;

		protected internal override void OnStartImport(IMonitor monitor)
		{
			_appOutlook = Instance.Create();

			_nameSpaceMAPI = _appOutlook.GetNamespace("MAPI");
		}

		protected internal override void OnProcess(IMonitor monitor)
		{
			MAPIFolder mapiFolder = _appOutlook.FolderFromPath(_strFolderPath);

			// If the configured path resolves to no folder, nothing is parsed, but cleanup still
			// runs.
			if (mapiFolder != null)
			{
				ProcessFolder(monitor, mapiFolder);
			}
		}

		protected internal override void OnFinishedImport(IMonitor monitor)
		{
			if (_nameSpaceMAPI != null)
			{
				((IDisposable)_nameSpaceMAPI).Dispose();
				_nameSpaceMAPI = null;
			}

			if (_appOutlook != null)
			{
				((IDisposable)_appOutlook).Dispose();
				_appOutlook = null;
			}

			Parser.Close();
		}

		private void ProcessFolder(IMonitor monitor, MAPIFolder mapiFolder)
		{
			// Entering and exiting around the recursion keeps OffsetPath matching the depth, for
			// example "Inbox\Projects" while a subfolder's mail is parsed.
			_pathTracker.EnterFolder(mapiFolder.Name);

			foreach (MailItem mailItem in mapiFolder.IterateMailItems())
			{
				_emailName = mailItem.Subject;
				// A blank or whitespace-only subject is reported as "[No Subject]".
				_emailName = string.IsNullOrWhiteSpace(_emailName) ? "[No Subject]" : _emailName;

				// HTML-format mail is parsed from its HTML body, and every other format from the
				// plain body.
				using (StringReader stringReader = new StringReader(mailItem.BodyFormat == OlBodyFormat.olFormatHTML ? mailItem.HTMLBody : mailItem.Body))
				{
					Parser.ParseText(monitor, this, stringReader);
				}
			}

			if (_bRecurse)
			{
				foreach (MAPIFolder subFolder in mapiFolder.IterateSubFolders())
				{
					ProcessFolder(monitor, subFolder);
				}
			}

			_pathTracker.ExitFolder();
		}
	}
}
