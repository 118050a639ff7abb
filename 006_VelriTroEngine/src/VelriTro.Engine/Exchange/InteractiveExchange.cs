/*
 * Moves link data between the application and the Windows clipboard or drag-and-drop data objects.
 * On export, links, tags or a folder are compiled into a LinkExCollection. That collection is
 * stored as bytes under the custom format and is also rendered as plain text, and as HTML for the
 * clipboard methods. On import, StartExchange inspects a data object and hands the first usable
 * format to the document's AsyncUpdate importer. Three static nullable flags cache what the
 * clipboard holds until CheckClipboardData clears them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using WelmeLio.Core.WEB.Common;
using WelmeLio.ApplicationCore.WPF.Helper;
using VelriTro.Engine.Exchange.Export.Source;
using WelmeLio.Core.Architecture.AsyncWorker;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Export.Target;
using VelriTro.Engine.Exchange.Export.TargetEx;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Engine.Mapper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Common;
using WelmeLio.ApplicationCore.WPF.Windows;
using VelriTro.Engine.Exchange.Constant;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace VelriTro.Engine.Exchange
{
	public class InteractiveExchange
	{
		/// <summary>
		/// Custom format name under which a LinkExCollection is stored as bytes; every export here
		/// that sets it also sets plain text.
		/// </summary>
		public const string ClipboardFormat = "VelriTro.bin.exchange";
		/// <summary>
		/// Shell clipboard formats for a single URL; the W variant carries UTF-16 text and is the
		/// only one StartExchange decodes.
		/// </summary>
		public const string UniformResourceLocator = "UniformResourceLocator";
		public const string UniformResourceLocatorW = "UniformResourceLocatorW";

		/// <summary>
		/// Cached answers for the Have* queries, where null means not yet read. They stay fixed
		/// until CheckClipboardData resets them, so callers should reset after the clipboard
		/// changes.
		/// </summary>
		static bool? _bHaveClipboardData;
		static bool? _bHaveClipboardText;
		static bool? _bHaveClipboardHTML;

		/// <summary>
		/// Reads the clipboard only on the first call after a reset, and any exception while
		/// reading is cached as false.
		/// </summary>
		public static bool HaveClipboardData()
		{
			if(!_bHaveClipboardData.HasValue)
			{
				try
				{
					_bHaveClipboardData = HasExchangeData(Clipboard.GetDataObject());
				}
				catch(Exception)
				{
					_bHaveClipboardData = false;
				}
			}

			return _bHaveClipboardData.Value;
		}

		public static bool HaveClipboardText()
		{
			if(!_bHaveClipboardText.HasValue)
			{
				try
				{
					_bHaveClipboardText = ClipboardHelper.HasText();
				}
				catch(Exception)
				{
					_bHaveClipboardText = false;
				}
			}

			return _bHaveClipboardText.Value;
		}

		public static bool HaveClipboardHTML()
		{
			if(!_bHaveClipboardHTML.HasValue)
			{
				try
				{
					_bHaveClipboardHTML = ClipboardHelper.HasHTML();
				}
				catch(Exception)
				{
					_bHaveClipboardHTML = false;
				}
			}

			return _bHaveClipboardHTML.Value;
		}

		/// <summary>
		/// After this call, the next HaveClipboardData, HaveClipboardText or HaveClipboardHTML call
		/// queries the clipboard again.
		/// </summary>
		public static void CheckClipboardData()
		{
			_bHaveClipboardData = null;
			_bHaveClipboardText = null;
			_bHaveClipboardHTML = null;
		}

		/// <summary>
		/// True if any format StartExchange can import is present: either URL format, the custom
		/// binary format, a file drop, text or HTML. A null data object gives false.
		/// </summary>
		public static bool HasExchangeData(IDataObject dataObject)
		{
			if(dataObject != null)
			{
				if(	dataObject.GetDataPresent(UniformResourceLocator) ||
					dataObject.GetDataPresent(UniformResourceLocatorW))
				{
					return true;
				}

				if( dataObject.GetDataPresent(ClipboardFormat) ||
					dataObject.GetDataPresent(DataFormats.FileDrop) ||
					dataObject.GetDataPresent(DataFormats.Text) ||
					dataObject.GetDataPresent(DataFormats.Html))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Formats are tried in this order: custom binary, file drop, URL, HTML, then text. Only
		/// the first with usable data is imported, and imports run through document.AsyncUpdate, so
		/// this returns before they finish. Only a file drop gives a non-null result: the dropped
		/// files ending in .linker, left for the caller. Any exception ends the method with null.
		/// </summary>
		public static List<string> StartExchange(IDataObject dataObject,
			Document.VelriTroDocument document,
			string strTargetPath,
			bool useSourcePath)
		{
			if(dataObject == null)
			{
				return null;
			}

			try
			{

				if(dataObject.GetDataPresent(ClipboardFormat))
				{
					byte[] arrBinary = dataObject.GetData(ClipboardFormat) as byte[];

					if(arrBinary != null)
					{
						LinkExCollection lstLinkExchange = LinkExCollection.FromBinary(arrBinary);
						document.AsyncUpdate.StartImportDirect(strTargetPath, lstLinkExchange, useSourcePath,
							null);
						return null;
					}
				}

				if(dataObject.GetDataPresent(DataFormats.FileDrop))
				{
					string[] arrFiles = dataObject.GetData(DataFormats.FileDrop) as string[];

					if(arrFiles != null)
					{
						List<string> lstPreferences = new List<string>();

						foreach(string strFilePath in arrFiles)
						{
							if(!string.IsNullOrEmpty(strFilePath))
							{
								// Lowercasing means .LINKER and .Linker are also held back; every
								// other non-empty path starts its own file-system import.
								string strExt = Path.GetExtension(strFilePath).ToLower();

								if(strExt == ".linker")
								{
									lstPreferences.Add(strFilePath);
								}
								else
								{
									document.AsyncUpdate.StartImportFileSystem(strTargetPath, strFilePath,
										null);
								}
							}
						}


						return lstPreferences;
					}
				}

				// Either URL format enters this branch, but only the UTF-16 one is read; if it is
				// absent, control falls through to the HTML and text checks.
				if(	dataObject.GetDataPresent(UniformResourceLocator) ||
					dataObject.GetDataPresent(UniformResourceLocatorW))
				{
					MemoryStream stmLocator = dataObject.GetData(UniformResourceLocatorW) as MemoryStream;

					if(stmLocator != null)
					{
						// The UTF-16 bytes spell the URL followed by a null character, so the
						// string is cut at the first null to leave just the URL.
						string strLocatorV = System.Text.Encoding.Unicode.GetString(stmLocator.ToArray());
						strLocatorV = strLocatorV.Substring(0, strLocatorV.IndexOf('\0'));

						document.AsyncUpdate.StartImportText(strTargetPath, string.Empty, strLocatorV,
							TextDisposition.TextLine, null);
						return null;
					}
				}

				if(dataObject.GetDataPresent(DataFormats.Html))
				{
					string strHTML = dataObject.GetData(DataFormats.Html) as string;

					if(strHTML != null)
					{
						// The HTML clipboard text is split into header values and body: SourceURL
						// becomes the import's source address and #Content# the HTML that is
						// imported.
						ParameterBag dicExchangeHeader =
							Functions.ExtractHTMLExchangeHeaders(strHTML);

						string strSourceUrl = dicExchangeHeader["SourceURL"];
						document.AsyncUpdate.StartImportText(strTargetPath, strSourceUrl,
							dicExchangeHeader["#Content#"],
							TextDisposition.HTML, null);
						return null;
					}
				}

				if(dataObject.GetDataPresent(DataFormats.Text))
				{
					string strText = dataObject.GetData(DataFormats.Text) as string;

					if(strText != null)
					{
						document.AsyncUpdate.StartImportText(strTargetPath, string.Empty, strText,
							TextDisposition.Unknown, null);
						return null;
					}
				}
			}
			catch(Exception){}

			return null;
		}

		/// <summary>
		/// Returns only the binary collection; null for a null object, a missing or non-byte
		/// payload, or any exception while reading.
		/// </summary>
		public static LinkExCollection ExtractExchangeData(IDataObject dataObject)
		{
			if(dataObject == null)
			{
				return null;
			}

			try
			{
				if(dataObject.GetDataPresent(ClipboardFormat))
				{
					byte[] arrBinary = dataObject.GetData(ClipboardFormat) as byte[];

					if(arrBinary != null)
					{
						return LinkExCollection.FromBinary(arrBinary);
					}
				}
			}
			catch(Exception){}

			return null;
		}

		/// <summary>
		/// Builds a drag-and-drop object from a list of links: the list is exported into a compiled
		/// collection, then stored as bytes and as plain text. Unlike the clipboard path, no HTML
		/// and no tag filter are added.
		/// </summary>
		public static IDataObject ToInternalDataObject(Document.VelriTroDocument document,
			IEnumerable<LinkURL> enumLinkView)
		{
			IExtractSource linkExtractSource = new ExtractSource(
				document.VelriTroStorage, null);
			ExportOptions exportOption = ExportOptions.DefaultOptions();

			InternalSourceList linkSourceView = new InternalSourceList(
				document.VelriTroStorage, null, enumLinkView);


			InternalTargetCompiled linkTarget = new InternalTargetCompiled(linkExtractSource, exportOption);
			LinkStorageTextString stringStorage = new LinkStorageTextString();
			ExternalTargetText targetString = new ExternalTargetText(
				stringStorage, linkExtractSource, exportOption);

			// Export must run first, because linkTarget.Result holds the compiled collection only
			// afterwards and both the text rendering and the binary copy read it.
			linkSourceView.Export(new MonitorEmpty(), linkTarget);
			ExchangeHelper.LinkExchangeToTarget(linkTarget.Result, targetString);


			DataObject dataObject = new DataObject();
			dataObject.SetData(ClipboardFormat, linkTarget.Result.ToBinary());
			dataObject.SetData(DataFormats.Text, stringStorage.Result);

			return dataObject;
		}

		/// <summary>
		/// Each ToClipBoard overload wraps its input in a matching InternalSource and passes it to
		/// _ToExternalDataObject; each returns true whenever it completes.
		/// </summary>
		public static bool ToClipBoard(Document.VelriTroDocument document,
			IEnumerable<LinkURL> enumLinkView)
		{
			InternalSource linkSourceView = new InternalSourceList(
				document.VelriTroStorage, null, enumLinkView);

			ClipboardHelper.SetDataObjectSafe(_ToExternalDataObject(document,
				linkSourceView), false);
			return true;
		}

		public static bool ToClipBoard(Document.VelriTroDocument document,
			IEnumerable<Storage.Contract.Model.Storage.Tag> enumTags)
		{
			InternalSource linkSourceView = new InternalSourceTags(
				document.VelriTroStorage, enumTags);

			ClipboardHelper.SetDataObjectSafe(_ToExternalDataObject(document,
				linkSourceView), false);
			return true;
		}

		public static bool ToClipBoard(Document.VelriTroDocument document,
			VelriTro.Storage.Contract.Model.Storage.Folder folder)
		{
			InternalSource linkSourceView = new InternalSourceFolder(
				document.VelriTroStorage, folder);

			ClipboardHelper.SetDataObjectSafe(_ToExternalDataObject(document,
				linkSourceView), false);
			return true;
		}

		/// <summary>
		/// Unlike HaveClipboardData, this reads the clipboard on every call and updates no cache; a
		/// failure to read gives false.
		/// </summary>
		public static bool HasClipboardData()
		{
			IDataObject dataObject;
			try
			{
				dataObject = Clipboard.GetDataObject();
				return HasExchangeData(dataObject);
			}
			catch
			{

			}

			return false;
		}

		/// <summary>
		/// Any list of .linker files returned by StartExchange is discarded here.
		/// </summary>
		public static void FromClipBoard(Document.VelriTroDocument document, string strTargetPath, bool useSourcePath)
		{
			StartExchange(Clipboard.GetDataObject(), document, strTargetPath,
				useSourcePath);
		}

		/// <summary>
		/// Does nothing for null or empty text. With bIncludeHTML, the same string is also stored
		/// as HTML.
		/// </summary>
		public static void SetClipboardText(string strData, bool bIncludeHTML)
		{
			if(!string.IsNullOrEmpty(strData))
			{
				IDataObject dataObject = new DataObject();
				dataObject.SetData(DataFormats.Text, strData);

				if(bIncludeHTML)
				{
					Functions.CopyHtmlToDataObject(dataObject, strData);
				}

				ClipboardHelper.SetDataObjectSafe(dataObject, false);
			}
		}

		/// <summary>
		/// HTML is preferred over plain text, so callers may receive the raw HTML clipboard format.
		/// The result is an empty string when there is no data object or neither format is present.
		/// </summary>
		public static string GetClipboardText()
		{
			IDataObject dataObject = Clipboard.GetDataObject();
			if(dataObject != null)
			{
				if(dataObject.GetDataPresent(DataFormats.Html))
				{
					return dataObject.GetData(DataFormats.Html) as string;
				}

				if(dataObject.GetDataPresent(DataFormats.Text))
				{
					return dataObject.GetData(DataFormats.Text) as string;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Same as ExtractExchangeData but reads the clipboard directly and catches no exceptions.
		/// </summary>
		public static LinkExCollection GetClipboardExchange()
		{
			IDataObject dataObject = Clipboard.GetDataObject();
			if( dataObject != null && dataObject.GetDataPresent(ClipboardFormat))
			{
				byte[] arrData = dataObject.GetData(ClipboardFormat) as byte[];
				if(arrData != null)
				{
					return LinkExCollection.FromBinary(arrData);
				}
			}

			return null;
		}

		/// <summary>
		/// One pass over the notes feeds both a text and an HTML target. The clipboard gets
		/// UnicodeText, with autoConvert set so other text formats can be derived, plus the HTML
		/// version.
		/// </summary>
		public static bool NotesToClipBoard(Document.VelriTroDocument document,
			IEnumerable<LinkNote> enumLinkNotes)
		{
			LinkStorageTextString stringStorageText = new LinkStorageTextString();
			LinkStorageTextString stringStorageHTML = new LinkStorageTextString();
			IExtractSource linkExtractSource = new ExtractSource(document.VelriTroStorage, null);
			ExportOptions exportOption = ExportOptions.DefaultOptions();

			Export.TargetSpecific.ExternalTargetNotesText notesTextTarget = new Export.TargetSpecific.
    			ExternalTargetNotesText(stringStorageText, linkExtractSource, exportOption);
			Export.TargetSpecific.ExternalTargetNotesHTML notesHTMLTarget = new Export.TargetSpecific.
				ExternalTargetNotesHTML(stringStorageHTML, linkExtractSource, exportOption);

			ExchangeHelper.LinkExchangeToTarget(LinkExMapper.ToLinkExchange(enumLinkNotes),
				notesTextTarget, notesHTMLTarget);

			IDataObject dataObject = new DataObject();
			dataObject.SetData(DataFormats.UnicodeText, stringStorageText.Result, true);
			Functions.CopyHtmlToDataObject(dataObject, stringStorageHTML.Result);

			ClipboardHelper.SetDataObjectSafe(dataObject, false);

			return true;
		}

		public static bool HTMLToClipBoard(string strTextContent, string strHTMLContent)
		{
			IDataObject dataObject = new DataObject();

			dataObject.SetData(DataFormats.UnicodeText, strTextContent, true);
			Functions.CopyHtmlToDataObject(dataObject, strHTMLContent);

			ClipboardHelper.SetDataObjectSafe(dataObject, false);
			return true;
		}

		/// <summary>
		/// Only the HTML format is set, rendered by the notes HTML target.
		/// </summary>
		public static bool ContentToClipBoard(Document.VelriTroDocument document,
			IEnumerable<LinkContent> enumLinkContent)
		{
			LinkStorageTextString stringStorageHTML = new LinkStorageTextString();
			IExtractSource linkExtractSource = new ExtractSource(document.VelriTroStorage, null);
			ExportOptions exportOption = ExportOptions.DefaultOptions();

			Export.TargetSpecific.ExternalTargetNotesHTML notesHTMLTarget = new Export.TargetSpecific.
				ExternalTargetNotesHTML(stringStorageHTML, linkExtractSource, exportOption);

			ExchangeHelper.LinkExchangeToTarget(LinkExMapper.ToLinkExchange(enumLinkContent),
				notesHTMLTarget);

			IDataObject dataObject = new DataObject();
			Functions.CopyHtmlToDataObject(dataObject, stringStorageHTML.Result);

			ClipboardHelper.SetDataObjectSafe(dataObject, false);

			return true;
		}

		/// <summary>
		/// When the source is a tag view, those tags become the compiled target's filter before
		/// export. The compiled result then fills three formats: custom binary, plain text and
		/// HTML.
		/// </summary>
		static IDataObject _ToExternalDataObject(Document.VelriTroDocument document,
			InternalSource sourceView)
		{
			InternalSourceTags tagView = sourceView as InternalSourceTags;
			IExtractSource linkExtractSource = new ExtractSource(
				document.VelriTroStorage, null);
			ExportOptions exportOption = ExportOptions.DefaultOptions();

			InternalTargetCompiled linkTarget = new InternalTargetCompiled(linkExtractSource, exportOption);
			if(tagView != null)
			{
				linkTarget.UpdateFilterTags(tagView.Tags, true);
			}

			LinkStorageTextString stringStorageText = new LinkStorageTextString();
			ExternalTargetText targetString = new ExternalTargetText(stringStorageText,
				linkExtractSource, exportOption);

			LinkStorageTextString stringStorageHTML = new LinkStorageTextString();
			ExternalTargetHTML targetHTML = new ExternalTargetHTML(stringStorageHTML,
				linkExtractSource, exportOption);

			sourceView.Export(new MonitorEmpty(), linkTarget);
			ExchangeHelper.LinkExchangeToTarget(linkTarget.Result, targetString, targetHTML);

			IDataObject dataObject = new DataObject();
			dataObject.SetData(ClipboardFormat, linkTarget.Result.ToBinary());
			dataObject.SetData(DataFormats.Text, stringStorageText.Result);

			Functions.CopyHtmlToDataObject(dataObject, stringStorageHTML.Result);

			return dataObject;
		}
	}
}
