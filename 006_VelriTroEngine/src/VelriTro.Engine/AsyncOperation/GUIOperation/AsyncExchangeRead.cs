/*
 * Wraps a document's storage for reading, starting read jobs on a private background processor and
 * offering synchronous image helpers. Each Start method packs its arguments, together with this
 * instance as Exchange, into a params object. Unless it returns null early, it hands that object
 * and the optional completion callback to the processor's Start, typed by action, params and
 * result, and returns the tracker it gets back. LinkStorageOpen gives each caller its own clone of
 * the document's storage, which the caller disposes. The static helpers turn byte arrays, streams
 * and base64 data URLs into BitmapImage objects or into image bytes re-encoded in a chosen
 * SkiaSharp format. Disposal releases the processor and drops the document, so Start methods must
 * not be called after it.
 */
using System;

using WelmeLio.Core.Architecture;
using WelmeLio.Core.IO;
using WelmeLio.Core.WEB.Common;

using SkiaSharp;

using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.Document;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Model;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelriTro.Engine.AsyncOperation.GUIOperation
{
	public class AsyncExchangeRead 
	{
		/// <summary>
		/// Set at the end of every DisposeObject call; once true, later calls skip the cleanup
		/// block.
		/// </summary>
		private bool												_bDisposed;
		private VelriTroDocument										_linkerDocument = null;
		/// <summary>
		/// Owned by this instance: created in the constructor, then disposed and cleared only on
		/// the disposing path of DisposeObject.
		/// </summary>
		private WelmeLio.Core.Architecture.Background _backProcessor = null;

		//===============================================================================================================================
		//
		internal AsyncExchangeRead(VelriTroDocument linkerDocument)
		{
			// Stored as given, with no null check; with a null document, Document returns null and
			// so does LinkStorageOpen.
			_linkerDocument = linkerDocument;

            // Each instance gets its own processor at the highest thread priority, so jobs started
            // here go to it rather than to a shared processor.
            _backProcessor = Background.CreatePrivate(System.Threading.ThreadPriority.Highest, null);
		}

		//===============================================================================================================================
		//
		public void Dispose()
		{
			// Passing true lets DisposeObject release the processor; suppressing finalization
			// afterwards keeps the finalizer from running DisposeObject(false) later.
			this.DisposeObject(true);
			GC.SuppressFinalize(this);
		}

        //===============================================================================================================================
        //
        protected virtual void DisposeObject(bool bDisposing)
		{
            // The flag makes repeated Dispose calls harmless, because only the first call releases
            // anything.
            if (!_bDisposed)
            {
                // Managed members are touched only when called from Dispose; on the finalizer path
                // they may already have been finalized, so they are left alone.
                if (bDisposing)
                {
                    if (_backProcessor != null)
                    {
                        _backProcessor.Dispose();
                        // Cleared so that Processor returns null after disposal; a Start method
                        // reaching this field later would hit a null reference.
                        _backProcessor = null;
                    }

                    // Dropping the reference makes Document and LinkStorageOpen yield null after
                    // disposal.
                    _linkerDocument = null;
                }
            }
            _bDisposed = true;
        }

		//===============================================================================================================================
		//
		protected bool Disposed
		{
			get { return _bDisposed; }
		}

		//===============================================================================================================================
		//
		protected void ThrowIfDisposed()
		{
			// Meant for derived classes to guard their members; the message carries the runtime
			// type's full name, so a subclass reports its own name.
			if (_bDisposed)
			{
				throw (new ObjectDisposedException(GetType().FullName));
			}
		}

		//===============================================================================================================================
		//	This Finalize method will run only if the Dispose method does not get called.
		//	It gives your base class the opportunity to finalize. 
		//	Do not provide Finalize methods in types derived from this class.
		//
		~AsyncExchangeRead()
		{
			//	Do not re-create Dispose clean-up code here.
			//	Calling Dispose(false) is optimal in terms of redability and maintainability.
			this.DisposeObject(false);
		}

        //===============================================================================================================================
        //
        public VelriTroDocument Document
		{
			get { return _linkerDocument;  }
		}

		//===============================================================================================================================
        //
        public Background Processor
        {
			get { return _backProcessor;  }
		}

		//===============================================================================================================================
        //	Microsoft - The .NET and EF are anything but thread safe.
        //	This is basically there will be data corruption should 2 thread pull items back at the same time
        //
        internal IVelriTroStorage LinkStorageOpen()
        {
			// The null-conditional chain yields null if the document or its storage is null, and
			// the type pattern also rejects a clone that is not an IVelriTroStorage; in each of
			// these cases the method returns null. Each success returns a fresh clone, which the
			// caller owns and must dispose, as FetchImage does with using.
			if (_linkerDocument?.VelriTroStorage?.Clone() is IVelriTroStorage velritroStorage)
            {
                return velritroStorage;
            }
            return null;
        }

        //===============================================================================================================================
        //
        public WelmeLio.Core.Architecture.Interface.ITracker<FetchTotalLinkCountResult> StartFetchTotalLinkCount(Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchTotalLinkCountResult>> actComplete = null)
        {
            // The only input is this instance, carried as Exchange.
            FetchTotalLinkCountParams objParams = new FetchTotalLinkCountParams()
                                    {
                                        Exchange	= this,
                                    };

            // The type arguments name the action to run, the params it receives and the result the
            // tracker exposes; actComplete defaults to null and is passed through as given.
            return _backProcessor.Start<FetchTotalLinkCountAction, FetchTotalLinkCountParams, FetchTotalLinkCountResult>(objParams, actComplete);
        }

        //===============================================================================================================================
        //
        public WelmeLio.Core.Architecture.Interface.ITracker<FetchDeltaFoldersResult> StartFetchDeltaFolders(WelmeLio.Core.Data.Model.Common.DeltaRecord deltaRecord, bool syncItems, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchDeltaFoldersResult>> actComplete = null)
        {
            // A new DeltaMonitor is built from deltaRecord on every call, so two folder fetches
            // never share one monitor object.
            FetchDeltaFoldersParams objParams = new FetchDeltaFoldersParams()
                                    {
                                        Exchange		= this,
                                        ChangeMonitor	= new WelmeLio.Core.Data.Model.Common.DeltaMonitor(deltaRecord),
                                        SyncItems		= syncItems,
                                    };

            return _backProcessor.Start<FetchDeltaFoldersAction, FetchDeltaFoldersParams, FetchDeltaFoldersResult>(objParams, actComplete);
        }

        //===============================================================================================================================
        //
        public WelmeLio.Core.Architecture.Interface.ITracker<FetchDeltaTagsResult> StartFetchDeltaTags(WelmeLio.Core.Data.Model.Common.DeltaRecord deltaRecord, bool syncItems, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchDeltaTagsResult>> actComplete = null)
        {
            // Same shape as StartFetchDeltaFolders, again with a new DeltaMonitor for each call.
            FetchDeltaTagsParams objParams = new FetchDeltaTagsParams()
                                    {
                                        Exchange		= this,
                                        ChangeMonitor	= new WelmeLio.Core.Data.Model.Common.DeltaMonitor(deltaRecord),
                                        SyncItems		= syncItems,
                                    };

            return _backProcessor.Start<FetchDeltaTagsAction, FetchDeltaTagsParams, FetchDeltaTagsResult>(objParams, actComplete);
        }

        //===============================================================================================================================
        //
        public WelmeLio.Core.Architecture.Interface.ITracker<FetchDeltaLinksResult> StartFetchDeltaLinks(SourceSelection sourceSelection, SourceFilter sourceFilter, WelmeLio.Core.Data.Model.Common.DeltaRecord deltaRecord, bool syncItems, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchDeltaLinksResult>> actComplete = null)
		{
			// A null selection returns a null tracker and starts nothing, so callers must check
			// the result before using it; a null filter is passed through unchecked.
			if (sourceSelection == null)
			{
				return null;
			}

            FetchDeltaLinksParams objParams = new FetchDeltaLinksParams()
                                    {
                                        Exchange = this,
                                        Selection = sourceSelection,
                                        Filter = sourceFilter,
                                        ChangeMonitor = new WelmeLio.Core.Data.Model.Common.DeltaMonitor(deltaRecord),
                                        SyncItems = syncItems,
                                    };


            return _backProcessor.Start<FetchDeltaLinksAction, FetchDeltaLinksParams, FetchDeltaLinksResult>(objParams, actComplete);
        }

        //===============================================================================================================================
        //
        public WelmeLio.Core.Architecture.Interface.ITracker<FetchBrowseLinksResult> StartFetchBrowseLinks(SourceSelection sourceSelection, int linkCount, string browserID, VelriTro.Storage.Contract.Constant.LinkOpenMode? openMode, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchBrowseLinksResult>> actComplete = null)
        {
            // As in StartFetchDeltaLinks, a null selection yields a null tracker without starting
            // a job; linkCount, browserID and a null openMode go through unchecked.
            if (sourceSelection == null)
            {
                return null;
            }

            FetchBrowseLinksParams objParams = new FetchBrowseLinksParams()
                                    {
                                        Exchange = this,
                                        Selection = sourceSelection,
                                        LinkCount = linkCount,
                                        BrowserID = browserID,
                                        OpenMode = openMode,
                                    };


            return _backProcessor.Start<FetchBrowseLinksAction, FetchBrowseLinksParams, FetchBrowseLinksResult>(objParams, actComplete);
        }

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchLinkResult> StartFetchLink(LinkURL linkUrl, bool includeExtras, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchLinkResult>> actComplete = null)
		{
			// No null checks here; linkUrl reaches the action exactly as the caller supplied it.
			FetchLinkParams objParams = new FetchLinkParams()
									{
										Exchange		= this,
										LinkUrl			= linkUrl,
										IncludeExtras	= includeExtras,
									};

			return _backProcessor.Start<FetchLinkAction, FetchLinkParams, FetchLinkResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchLinkEditResult> StartFetchLinkEdit(LinkURL linkUrl, bool includeExtras, bool includeImage, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchLinkEditResult>> actComplete = null)
		{
			// Like StartFetchLink, with includeImage added as a separate switch.
			FetchLinkEditParams objParams = new FetchLinkEditParams()
									{
										Exchange		= this,
										LinkUrl			= linkUrl,
										IncludeExtras	= includeExtras,
										IncludeImage	= includeImage,
									};

			return _backProcessor.Start<FetchLinkEditAction, FetchLinkEditParams, FetchLinkEditResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchTagsResult> StartFetchTags(System.Collections.Generic.List<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchTagsResult>> actComplete = null)
		{
			FetchTagsParams objParams = new FetchTagsParams()
									{
										Exchange	= this,
										PageIDs		= new System.Collections.Generic.List<LinkURL>(linkUrls),
									};

			return _backProcessor.Start<FetchTagsAction, FetchTagsParams, FetchTagsResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchNotesResult> StartFetchNotes(System.Collections.Generic.List<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchNotesResult>> actComplete = null)
		{
			FetchNotesParams objParams = new FetchNotesParams()
									{
										Exchange	= this,
										PageIDs		= new System.Collections.Generic.List<LinkURL>(linkUrls),
									};

			return _backProcessor.Start<FetchNotesAction, FetchNotesParams, FetchNotesResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchContentResult> StartFetchContent(System.Collections.Generic.List<LinkURL> linkUrls, WelmeLio.Core.WPFGUI.Visuals.HTMLStyle.HTMLStyleColors styleColors, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchContentResult>> actComplete = null)
		{
			FetchContentParams objParams = new FetchContentParams()
									{
										Exchange	= this,
										PageIDs		= new System.Collections.Generic.List<LinkURL>(linkUrls),
										StyleColors	= styleColors,
									};

			return _backProcessor.Start<FetchContentAction, FetchContentParams, FetchContentResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchImageResult> StartFetchImage(ILinkID linkID, bool download, Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchImageResult>> actComplete = null)
		{
			// The link ID selects the image, and download is passed to the action as a flag.
			FetchImageParams objParams = new FetchImageParams()
									{
                                            LinkID	    = linkID,
											Download	= download,
											Exchange	= this,
									};

			return _backProcessor.Start<FetchImageAction, FetchImageParams, FetchImageResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//
		public WelmeLio.Core.Architecture.Interface.ITracker<FetchDataSizesResult> StartFetchDataSizes(Action<WelmeLio.Core.Architecture.Interface.ITracker<FetchDataSizesResult>> actComplete = null)
		{
			// Like StartFetchTotalLinkCount, only this instance goes in.
			FetchDataSizesParams objParams = new FetchDataSizesParams()
									{
											Exchange	= this,
									};

			return _backProcessor.Start<FetchDataSizesAction, FetchDataSizesParams, FetchDataSizesResult>(objParams, actComplete);
		}

		//===============================================================================================================================
		//	Method outside async/task context - very sketchy discussion on whether it is thread safe
		//
		public BitmapImage FetchImage(ILinkID linkUrl, out bool wideImage)
		{
			BitmapImage imageSource = null;
			// These defaults stand when no display image is stored: the method then returns null
			// with wideImage false.
			wideImage = false;

			// Runs on the calling thread, not on the processor; the storage clone is opened for
			// this call only and is disposed when the block ends.
			using (IVelriTroStorage objVelriTroLinkStorage = LinkStorageOpen())
			{
				OnlineImage objOnlineImage = objVelriTroLinkStorage.PageImageStorage.FetchDisplayImage(linkUrl);
				if (objOnlineImage != null)
				{
					imageSource		= AsyncExchangeRead.OpenImage(objOnlineImage.Image);
					// wideImage is set from the stored type even when OpenImage returned null, so
					// a caller can see true alongside a null image.
					wideImage		= (objOnlineImage.ImageType == VelriTro.Storage.Contract.Constant.OnlineImageType.eWide);
				}
			}
			
			return (imageSource);
		}

		//===============================================================================================================================
		//
		public static BitmapImage OpenImage(Byte[] abImage)
		{
			//	System.Windows.Media.Imaging.BitmapImage Must be on the same thread as the Caller.
			//	the BitmapImage is created/opened in the UI thread that isnvoked the RunAsync.
			//	if you run this in a bGWLRunWorkerAsync() (or when you thread) and wait till main thread. there will be errors. 
			//	
            BitmapImage	imgSource = null;
			// The stream wraps the array without copying it; since the stream overload loads with
			// OnLoad caching, disposing the stream here after EndInit is fine. A null array throws
			// from the MemoryStream constructor, outside the try in the stream overload, so that
			// exception reaches the caller.
			using (MemoryStream msImage = new MemoryStream(abImage))
			{
				imgSource = OpenImage(msImage);
			}
			return (imgSource);
		}

		//===============================================================================================================================
		//	/*
        //		BitmapImage must not be closed
        //		the Frontend UI and it's ImgeBox controls, will use the BitmapImage asynchronously, once you return and close the stream.
        //		I've attempt to not use 'using(....)' but the backend and memory steam Magic .NET did auto clean up any memory.
        //	*/
        public static BitmapImage OpenImage(Stream memoryStream)
		{
			//	System.Windows.Media.Imaging.BitmapImage Must be on the same thread as the Caller.
			//	the BitmapImage is created/opened in the UI thread that isnvoked the RunAsync.
			//	if you run this in a bGWLRunWorkerAsync() (or when you thread) and wait till main thread. there will be errors. 
			//	
			BitmapImage imgSource = null;
			// Any failure during init, such as undecodable data, is swallowed and reported as a
			// null return.
			try
			{
				imgSource = new BitmapImage();
				imgSource.BeginInit();
				// OnLoad makes EndInit read the whole stream into memory, which is why the caller
				// may dispose the stream as soon as this method returns.
				imgSource.CacheOption = BitmapCacheOption.OnLoad;
				imgSource.StreamSource = memoryStream;
				imgSource.EndInit();
			}
			catch (Exception)
			{
				imgSource = null;
			}

			return (imgSource);
		}

		//===============================================================================================================================
		//
		public static bool IsEmbeddedImage(string mimeData)
		{
            // Null or empty input counts as not embedded, and the parser is not run.
            if (string.IsNullOrEmpty(mimeData))
			{
				return (false);
			}

			DataURLParser	dataURL = new DataURLParser();
			// The parser's second argument is false here but true in ProcessEmbeddedImage. The
			// encoding must equal base64 ignoring case, so BASE64 also passes, while a failed
			// parse or any other encoding gives false.
			return dataURL.ProcessURL(mimeData, false) && string.Equals(dataURL.EncodingType, "base64", StringComparison.OrdinalIgnoreCase);

		}

		//===============================================================================================================================
		//
		public static byte[] ProcessEmbeddedImage(string mimeData, SKEncodedImageFormat imageFormat, int sizeTarget, out Size size)
		{
			// Each failure, whether in parsing, in Convert.FromBase64String on a bad payload, in
			// MIME parsing or in conversion, is swallowed and ends at the fallback below.
			try
			{
				DataURLParser	dataURL = new DataURLParser();
				// Unlike IsEmbeddedImage there is no null or empty check first; the catch covers
				// whatever the parser does with such input.
				if (dataURL.ProcessURL(mimeData, true) && string.Equals(dataURL.EncodingType, "base64", StringComparison.OrdinalIgnoreCase))
				{
					using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(dataURL.DataPayload)))
					{
						// The MIME type from the data URL tells the helper what the source bytes
						// are, while imageFormat and sizeTarget shape the output.
						var mimeType = WelmeLio.Core.WEB.Common.MIMETypes.MIMEType.Parse(dataURL.MIMEType);
						return ImageHelper.StreamToImage(ms, mimeType, imageFormat, sizeTarget, out size);
					}
				}
			}
			catch (Exception)
			{
			}
			// Reached after a failed parse, a non-base64 encoding or a caught exception: size
			// becomes Size.Empty and the return is null.
			size = Size.Empty;
			return null;
		}

        //===============================================================================================================================
        //
        public static byte[] ProcessImage(MemoryStream msSource, WelmeLio.Core.WEB.Common.MIMETypes.MIMEType mimeType, SKEncodedImageFormat imageFormat, int sizeTarget, out Size size)
		{
			// Uses the same helper as ProcessEmbeddedImage but without a try, so errors reach the
			// caller instead of becoming a null return.
			return ImageHelper.StreamToImage(msSource, mimeType, imageFormat, sizeTarget, out size);
		}

	}
}
