/*
 * Queues long-running work on one VelriTro document onto a private background processor and gives
 * the caller a tracker for each queued job. The work covers link, feed and image updates, ratings,
 * notes, tags, folders, cleanup, secret-note keys, imports, exports, and construct pushes and
 * pulls. Each Start method packs its arguments into a params object, sets Exchange to this
 * instance, and calls Background.Start with the matching action, params and result types, passing
 * the optional completion callback through unchanged. Actions get shared state back through that
 * Exchange reference: the document, the processor, and storage handles made by cloning the
 * document's or the landing zone's storage. The constructor sizes the processor at two to four
 * threads, and Dispose tears it down and drops the document, so Start methods belong to the time
 * before Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core;
using WelmeLio.Core.WEB;
using WelmeLio.Core.IO;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Collections;
using WelmeLio.Core.WPFGUI.Visuals;

using VelriTro.Engine.Model;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Export;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Import.Source;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Actions.Update.Construct;
using VelriTro.Engine.Actions.Update.NewDocument;
using VelriTro.Engine.Actions.Update.Automated;
using VelriTro.Engine.Actions.Update.LinksContent;
using VelriTro.Engine.Actions.Exchange.Export;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Actions.Exchange.Import.Interactive;
using VelriTro.Engine.Actions.Update.Folder;
using VelriTro.Engine.Actions.Update.Notes;
using VelriTro.Engine.Actions.Update.Tag;
using VelriTro.Engine.Actions.Update.Links;

using VelriTro.Storage.Contract;
using VelriTro.Storage.Contract.Model;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.AsyncOperation.GUIOperation
  {
  /// <summary>
  /// Owns the background processor that every Start method submits to, and holds the document those
  /// jobs work on. Dispose, the protected DisposeObject and the finalizer follow the usual dispose
  /// pattern. The owner should call Dispose when the document goes away, because the finalizer path
  /// never disposes the processor.
  /// </summary>
  public class AsyncExchangeUpdate
    {
    /// <summary>
    /// Set by DisposeObject and never cleared inside this class. Disposed and ThrowIfDisposed read
    /// it.
    /// </summary>
    bool            _bDisposed;
    /// <summary>
    /// Document that all queued actions work on. LinkStorageOpen clones its storage, and the
    /// import-update and export params take its Secrets. Dispose sets it to null, after which
    /// Document also returns null.
    /// </summary>
    VelriTroDocument _linkerDocument;
    /// <summary>
    /// Worker pool created in the constructor and used by every Start method. Dispose sets it to
    /// null, so no Start method may be called after Dispose: each one calls _backProcessor.Start
    /// directly and would fail before anything is queued.
    /// </summary>
    Background       _backProcessor;

    /// <summary>
    /// Internal, so only this assembly creates an exchange for a document. The thread count is
    /// computed once here and fixed for the life of the instance.
    /// </summary>
    internal AsyncExchangeUpdate( VelriTroDocument linkerDocument )
      {
      // Half the logical processors, using integer division: 12 processors give 6, 5 give 2, and 1
      // gives 0.
      int intNumThreads = Environment.ProcessorCount / 2;
      // Floor of two, so a result of 0 or 1 is raised to 2. A single-processor machine therefore
      // still gets a two-thread pool.
      intNumThreads = Math.Max( 2, intNumThreads );
      // Ceiling of four, so the count always ends between 2 and 4. Worked cases: 2 processors give
      // 1 and then 2; 6 give 3; 16 give 8 and then 4.
      intNumThreads = Math.Min( 4, intNumThreads );

      // Stored without a null check. LinkStorageOpen tolerates a null document, but
      // StartImportUpdate and StartExport read its Secrets property directly.
      _linkerDocument = linkerDocument;
      // Creates the private processor with normal thread priority and the clamped thread count.
      // This instance owns it and disposes it in DisposeObject.
      _backProcessor  = Background.CreatePrivate( System.Threading.ThreadPriority.Normal, intNumThreads );
      }

    /// <summary>
    /// Public cleanup entry point. It disposes the processor, releases the document reference, and
    /// then removes this object from finalization.
    /// </summary>
    public void Dispose()
      {
      // Passing true marks a call from user code, so the managed members (the processor and the
      // document reference) are released.
      DisposeObject( true );
      // The finalizer has nothing left to do once disposal has run, so skipping it avoids an extra
      // finalization pass that would only set the flag again.
      GC.SuppressFinalize( this );
      }

    /// <summary>
    /// Protected virtual hook for subclasses; an override should call this base version so the
    /// processor still gets disposed. A second call finds _bDisposed already set, skips all
    /// releasing, and only sets the flag again.
    /// </summary>
    protected virtual void DisposeObject( bool bDisposing )
      {
      // Guards against disposing the processor twice when Dispose is called more than once.
      if( !_bDisposed )
        {
        // False on the finalizer path. The processor is another managed object that may already
        // have been finalized, so it is left alone then.
        if( bDisposing )
          {
          // Checked before use, so a processor that was never assigned does not cause an exception
          // during cleanup.
          if( _backProcessor != null )
            {
            _backProcessor.Dispose();
            // Nulling the field makes Processor return null from now on, and it makes the guard
            // above skip this block on any later pass.
            _backProcessor = null;
            }

          // Dropping the reference makes Document return null and LinkStorageOpen return null from
          // now on.
          _linkerDocument = null;
          }
        }

      // Set outside both ifs, so the finalizer path also marks the instance as disposed.
      _bDisposed = true;
      }

    /// <summary>
    /// Lets subclasses test the disposal state without triggering an exception.
    /// </summary>
    protected bool Disposed { get { return _bDisposed; } }

    /// <summary>
    /// Throws ObjectDisposedException carrying the runtime type's full name, so a subclass reports
    /// its own type rather than this base class. None of the Start methods here call it; they only
    /// depend on the processor field.
    /// </summary>
    protected void ThrowIfDisposed()
      {
      if( _bDisposed )
        throw new System.ObjectDisposedException( this.GetType().FullName );
      }

    // destructor (backstop if not disposed)
    ~AsyncExchangeUpdate()
      {
      // Finalizer path: passing false means only the disposed flag is set, and the processor and
      // document are not touched.
      DisposeObject( false );
      }


    /// <summary>
    /// The document the queued actions work on, reachable from each action through its params'
    /// Exchange property. Returns null once disposed.
    /// </summary>
    public VelriTroDocument Document { get { return _linkerDocument; } }
    /// <summary>
    /// The same pool that the Start methods submit to, exposed publicly. Returns null once
    /// disposed.
    /// </summary>
    public Background       Processor { get { return _backProcessor; } }

    /// <summary>
    /// Gives the caller the result of Clone() on the document's storage, not the document's own
    /// storage object. The caller holds whatever Clone returns. It returns null when the document
    /// is null (as after Dispose) or when the document has no storage, so callers must check for
    /// null.
    /// </summary>
    internal IVelriTroStorage LinkStorageOpen()
      {
      // Both null-conditional operators short-circuit the chain: a null document or a null storage
      // yields null without calling Clone.
      IVelriTroStorage stoInternal = _linkerDocument?.VelriTroStorage?.Clone();
      return stoInternal;
      }

    /// <summary>
    /// Counterpart of LinkStorageOpen for the landing-zone document. That document is read from
    /// DocumentMacrosLZ.LandingZone on every call and is not stored in this instance.
    /// </summary>
    internal IVelriTroStorage LandingZoneStorageOpen()
      {
      VelriTroDocument  docLZ = DocumentMacrosLZ.LandingZone;
      // Only the document is null-checked. With no landing-zone document the result is null;
      // otherwise its VelriTroStorage is dereferenced directly and the Clone result is returned.
      IVelriTroStorage stoInternal = docLZ?.VelriTroStorage.Clone();
      return stoInternal;
      }

    /// <summary>
    /// Queues NewDocumentVALMEMEXAction. Its params carry nothing but this exchange, so the action
    /// works only from Document, Processor and the storage helpers.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<NewDocumentVALMEMEXResult> StartNewDocumentVALMEMEX( Action<WelmeLio.Core.Architecture.Interface.ITracker<NewDocumentVALMEMEXResult>> actComplete = null )
      {
      // The params object is everything the action receives. Setting Exchange to this is what lets
      // the action reach the document, the processor and the storage-open helpers; every Start
      // method below sets it the same way.
      NewDocumentVALMEMEXParams spParams = new NewDocumentVALMEMEXParams
                                          {
                                          Exchange = this
                                          };

      // The three type arguments choose the action class to run, its params type and its result
      // type, and they must match each other. actComplete is forwarded unchanged, and its default
      // of null is passed as is.
      WelmeLio.Core.Architecture.Interface.ITracker<NewDocumentVALMEMEXResult> iTracker
        = _backProcessor.Start<NewDocumentVALMEMEXAction
                             , NewDocumentVALMEMEXParams
                             , NewDocumentVALMEMEXResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues UpdateLinkAction for one page. The PageInfo is stored by reference, and overWrite
    /// becomes the params' Overwrite flag without any interpretation here.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkResult> StartUpdateLink( PageInfo pageInfo, bool overWrite, Action<WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkResult>> actComplete = null )
      {
      UpdateLinkParams spParams = new UpdateLinkParams
                                    {
                                    Exchange = this,
                                    PageInfo = pageInfo,
                                    Overwrite = overWrite
                                    };

      // Returns the tracker that Background.Start produced for this job, typed by the result
      // class.
      WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkResult> iTracker
        = _backProcessor.Start<UpdateLinkAction
                             , UpdateLinkParams
                             , UpdateLinkResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues UpdateFeedAction for a single FeedInfo. This method stores the reference as given and
    /// makes no copy of it.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<UpdateFeedResult> StartUpdateFeed( FeedInfo feedInfo, Action<WelmeLio.Core.Architecture.Interface.ITracker<UpdateFeedResult>> actComplete = null )
      {
      UpdateFeedParams spParams = new UpdateFeedParams
                                    {
                                    Exchange = this,
                                    FeedInfo = feedInfo,
                                    };

      WelmeLio.Core.Architecture.Interface.ITracker<UpdateFeedResult> iTracker
        = _backProcessor.Start<UpdateFeedAction
                             , UpdateFeedParams
                             , UpdateFeedResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues UpdateImageAction for a single ImageInfo, stored by reference as given.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<UpdateImageResult> StartUpdateImage( ImageInfo imageInfo, Action<WelmeLio.Core.Architecture.Interface.ITracker<UpdateImageResult>> actComplete = null )
      {
      UpdateImageParams spParams = new UpdateImageParams
                                    {
                                    Exchange = this,
                                    ImageInfo = imageInfo
                                    };

      WelmeLio.Core.Architecture.Interface.ITracker<UpdateImageResult> iTracker
        = _backProcessor.Start<UpdateImageAction
                             , UpdateImageParams
                             , UpdateImageResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues RefreshLinkImageAction for a batch of links.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<RefreshLinkImageResult> StartRefreshLinkImage( IEnumerable<LinkURL> lstlinks, Action<WelmeLio.Core.Architecture.Interface.ITracker<RefreshLinkImageResult>> actComplete = null )
      {
      // new List snapshots lstlinks now, on the calling thread. A lazy sequence is enumerated once
      // here, and later changes to the caller's collection do not reach the queued job. A null
      // argument throws ArgumentNullException before anything is queued. The other list-copying
      // Start methods below behave the same way.
      RefreshLinkImageParams spParams = new RefreshLinkImageParams
                                          {
                                          Exchange  = this,
                                          Links = new List<LinkURL>( lstlinks )
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<RefreshLinkImageResult> iTracker
        = _backProcessor.Start<RefreshLinkImageAction
                             , RefreshLinkImageParams
                             , RefreshLinkImageResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues UpdateLinkRatingAction. bPage becomes the Page flag, and intRating is nullable and
    /// passed through as is, so a null rating reaches the action unchanged.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkRatingResult> StartUpdateLinkRating( IEnumerable<LinkURL> lstlinks, bool bPage, int? intRating, Action<WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkRatingResult>> actComplete = null )
      {
      // The links are snapshotted into a new list, so a null lstlinks throws here before the job
      // is queued.
      UpdateLinkRatingParams spParams = new UpdateLinkRatingParams
                                          {
                                          Exchange  = this,
                                          Links = new List<LinkURL>( lstlinks ),
                                          Page   = bPage,
                                          Rating = intRating
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkRatingResult> iTracker
        = _backProcessor.Start<UpdateLinkRatingAction
                             , UpdateLinkRatingParams
                             , UpdateLinkRatingResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues UpdateLinkNoteAction for one LinkNote, stored by reference with no copy made here.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkNoteResult> StartUpdateLinkNote( LinkNote linkNote, Action<WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkNoteResult>> actComplete = null )
      {
      UpdateLinkNoteParams spParams = new UpdateLinkNoteParams
                                        {
                                        Exchange  = this,
                                        LinkNote = linkNote
                                        };

      WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkNoteResult> iTracker
        = _backProcessor.Start<UpdateLinkNoteAction,
          UpdateLinkNoteParams,
          UpdateLinkNoteResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues UpdateLinkTagsAction. bSet becomes the Set flag, and how it is applied is left to the
    /// action.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkTagsResult> StartUpdateLinkTags( IEnumerable<LinkURL> lstlinks, IEnumerable<Tag> listTagsSet, bool bSet, Action<WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkTagsResult>> actComplete = null )
      {
      // Both the links and the tags are snapshotted into new lists, so either argument being null
      // throws ArgumentNullException before anything is queued.
      UpdateLinkTagsParams spParams = new UpdateLinkTagsParams
                                        {
                                        Exchange  = this,
                                        Links = new List<LinkURL>( lstlinks ),
                                        Tags = new List<Tag>( listTagsSet ),
                                        Set = bSet,
                                        };

      WelmeLio.Core.Architecture.Interface.ITracker<UpdateLinkTagsResult> iTracker
        = _backProcessor.Start<UpdateLinkTagsAction,
          UpdateLinkTagsParams,
          UpdateLinkTagsResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues AutoFileLinksAction with the given FilerExecutor, passed by reference, and a
    /// manualStart flag stored as ManualStart.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<AutoFileLinksResult> StartAutoFileLinks( FilerExecutor filerExecutor, IEnumerable<LinkURL> lstlinks, bool manualStart, Action<WelmeLio.Core.Architecture.Interface.ITracker<AutoFileLinksResult>> actComplete = null )
      {
      // Unlike most Start methods, a null lstlinks is allowed: it stays null in Links instead of
      // throwing, while a non-null sequence is snapshotted into a new list. What a null Links
      // means is decided by AutoFileLinksAction.
      AutoFileLinksParams spParams = new AutoFileLinksParams()
                                     {
                                     Exchange = this,
                                     FilerExecutor = filerExecutor,
                                     Links = lstlinks == null ? null : new List<LinkURL>( lstlinks ),
                                     ManualStart = manualStart
                                     };

      WelmeLio.Core.Architecture.Interface.ITracker<AutoFileLinksResult> iTracker
        = _backProcessor.Start<AutoFileLinksAction,
          AutoFileLinksParams,
          AutoFileLinksResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues DeleteLinksTagsAction. The links go into the params' PageIDs property even though
    /// they are LinkURL values.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksTagsResult> StartDeleteLinksTags(IEnumerable<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksTagsResult>> actComplete = null)
      {
      // new List throws for a null linkUrls, so callers pass an empty sequence, not null, when
      // there is nothing to delete. The four other DeleteLinks methods share this rule.
      DeleteLinksTagsParams spParams = new DeleteLinksTagsParams
                                           {
                                           Exchange  = this,
                                           PageIDs = new List<LinkURL>(linkUrls)
                                           };

      WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksTagsResult> iTracker
        = _backProcessor.Start<DeleteLinksTagsAction
                             , DeleteLinksTagsParams
                             , DeleteLinksTagsResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues DeleteLinksNotesAction. It has the same shape as StartDeleteLinksTags, with the links
    /// snapshotted into PageIDs.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksNotesResult> StartDeleteLinksNotes( IEnumerable<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksNotesResult>> actComplete = null )
      {
      DeleteLinksNotesParams spParams = new DeleteLinksNotesParams
                                          {
                                          Exchange = this,
                                          PageIDs = new List<LinkURL>( linkUrls )
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksNotesResult> iTracker
        = _backProcessor.Start<DeleteLinksNotesAction
                             , DeleteLinksNotesParams
                             , DeleteLinksNotesResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues DeleteLinksMetaAction, again with the links snapshotted into PageIDs.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksMetaResult> StartDeleteLinksMeta( IEnumerable<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksMetaResult>> actComplete = null )
      {
      DeleteLinksMetaParams spParams = new DeleteLinksMetaParams
                                          {
                                          Exchange = this,
                                          PageIDs = new List<LinkURL>( linkUrls )
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksMetaResult> iTracker
        = _backProcessor.Start<DeleteLinksMetaAction
                             , DeleteLinksMetaParams
                             , DeleteLinksMetaResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues DeleteLinksContentAction. Unlike the other delete methods, it accepts ILinkIDEquate
    /// items, which are snapshotted into a List&lt;ILinkIDEquate&gt; for PageIDs.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksContentResult> StartDeleteLinksContent( IEnumerable<ILinkIDEquate> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksContentResult>> actComplete = null )
      {
      DeleteLinksContentParams spParams = new DeleteLinksContentParams
                                         {
                                         Exchange = this,
                                         PageIDs = new List<ILinkIDEquate>( linkUrls )
                                         };

      WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksContentResult> iTracker
        = _backProcessor.Start<DeleteLinksContentAction
                             , DeleteLinksContentParams
                             , DeleteLinksContentResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues DeleteLinksLogAction, with the links snapshotted into PageIDs like the other delete
    /// methods.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksLogResult> StartDeleteLinksLog( IEnumerable<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksLogResult>> actComplete = null )
      {
      DeleteLinksLogParams spParams = new DeleteLinksLogParams
                                          {
                                          Exchange = this,
                                          PageIDs = new List<LinkURL>( linkUrls )
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<DeleteLinksLogResult> iTracker
        = _backProcessor.Start<DeleteLinksLogAction
                             , DeleteLinksLogParams
                             , DeleteLinksLogResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues CleanupDataAction with five independent flags for offline pages, meta, icons, images
    /// and history. Each flag is copied straight into its params property. Nothing here checks that
    /// at least one is set, so all false is passed through as is.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<CleanupDataResult> StartCleanupData( bool pageOffline, bool pageMeta, bool pageIcons, bool pageImages, bool history, Action<WelmeLio.Core.Architecture.Interface.ITracker<CleanupDataResult>> actComplete = null)
      {
      CleanupDataParams spParams = new CleanupDataParams
                                     {
                                     Exchange = this,
                                     PageOffline = pageOffline,
                                     PageMeta = pageMeta,
                                     PageIcons = pageIcons,
                                     PageImages = pageImages,
                                     History = history
                                     };

      WelmeLio.Core.Architecture.Interface.ITracker<CleanupDataResult> iTracker
        = _backProcessor.Start<CleanupDataAction
                             , CleanupDataParams
                             , CleanupDataResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues NotesSecretDeleteAction. Its params carry only the exchange.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<NotesSecretDeleteResult> StartNotesSecretDelete( Action<WelmeLio.Core.Architecture.Interface.ITracker<NotesSecretDeleteResult>> actComplete = null )
      {
      NotesSecretDeleteParams spParams = new NotesSecretDeleteParams
                                         {
                                         Exchange = this
                                         };

      WelmeLio.Core.Architecture.Interface.ITracker<NotesSecretDeleteResult> iTracker
        = _backProcessor.Start<NotesSecretDeleteAction,
          NotesSecretDeleteParams,
          NotesSecretDeleteResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues NotesSecretEncryptAction with an old key and a new key, both as byte arrays.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<NotesSecretEncryptResult> StartNotesSecretEncrypt( byte[] oldKey, byte[] newKey, Action<WelmeLio.Core.Architecture.Interface.ITracker<NotesSecretEncryptResult>> actComplete = null )
      {
      // The key arrays are assigned by reference; this method makes no copy of them itself, unlike
      // the link lists in other Start methods.
      NotesSecretEncryptParams spParams = new NotesSecretEncryptParams()
                                         {
                                         Exchange = this,
                                         OldKey = oldKey,
                                         NewKey = newKey
                                         };

      WelmeLio.Core.Architecture.Interface.ITracker<NotesSecretEncryptResult> iTracker
        = _backProcessor.Start<NotesSecretEncryptAction,
          NotesSecretEncryptParams,
          NotesSecretEncryptResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderDeleteAction. The folders are snapshotted into a new list, so a null argument
    /// throws before anything is queued.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderDeleteResult> StartFolderDelete( IEnumerable<Folder> folders, Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderDeleteResult>> actComplete = null )
      {
      FolderDeleteParams spParams = new FolderDeleteParams
                                   {
                                   Exchange = this,
                                   Folders = new List<Folder>( folders )
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderDeleteResult> iTracker
        = _backProcessor.Start<FolderDeleteAction,
          FolderDeleteParams,
          FolderDeleteResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderUpdateAction for one Folder, passed by reference.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderUpdateResult> StartFolderUpdate( Folder folder, Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderUpdateResult>> actComplete = null )
      {
      FolderUpdateParams spParams = new FolderUpdateParams
                                   {
                                   Exchange = this,
                                   Folder = folder
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderUpdateResult> iTracker
        = _backProcessor.Start<FolderUpdateAction,
          FolderUpdateParams,
          FolderUpdateResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderCopyAction. The folder to copy is a Folder object, while the destination is
    /// given only as a path string.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderCopyResult> StartFolderCopy( Folder folderCopy, string folderDest, Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderCopyResult>> actComplete = null )
      {
      FolderCopyParams spParams = new FolderCopyParams
                                    {
                                    Exchange = this,
                                    FolderCopy = folderCopy,
                                    FolderDest = folderDest
                                    };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderCopyResult> iTracker
        = _backProcessor.Start<FolderCopyAction,
          FolderCopyParams,
          FolderCopyResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderMoveAction. It takes the same argument shape as StartFolderCopy, with the
    /// folder stored as FolderMove.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderMoveResult> StartFolderMove( Folder folderMove, string folderDest, Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderMoveResult>> actComplete = null )
      {
      FolderMoveParams spParams = new FolderMoveParams
                                    {
                                    Exchange = this,
                                    FolderMove = folderMove,
                                    FolderDest = folderDest
                                    };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderMoveResult> iTracker
        = _backProcessor.Start<FolderMoveAction,
          FolderMoveParams,
          FolderMoveResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderRemoveEmptyAction. It needs no arguments beyond the exchange, so the action
    /// works over the whole document.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderRemoveEmptyResult> StartFolderRemoveEmpty( Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderRemoveEmptyResult>> actComplete = null )
      {
      FolderRemoveEmptyParams spParams = new FolderRemoveEmptyParams
                                   {
                                   Exchange = this
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderRemoveEmptyResult> iTracker
        = _backProcessor.Start<FolderRemoveEmptyAction,
          FolderRemoveEmptyParams,
          FolderRemoveEmptyResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderRemoveDuplicateAction, again carrying only the exchange.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderRemoveDuplicateResult> StartFolderRemoveDuplicate( Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderRemoveDuplicateResult>> actComplete = null )
      {
      FolderRemoveDuplicateParams spParams = new FolderRemoveDuplicateParams
                                   {
                                   Exchange = this
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderRemoveDuplicateResult> iTracker
        = _backProcessor.Start<FolderRemoveDuplicateAction,
          FolderRemoveDuplicateParams,
          FolderRemoveDuplicateResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues FolderMergeAction. Several folders are snapshotted into FoldersMerge, and one
    /// destination path string goes into FolderDest.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<FolderMergeResult> StartFolderMerge( IEnumerable<Folder> foldersMerge, string folderDest, Action<WelmeLio.Core.Architecture.Interface.ITracker<FolderMergeResult>> actComplete = null )
      {
      FolderMergeParams spParams = new FolderMergeParams
                                    {
                                    Exchange = this,
                                    FoldersMerge = new List<Folder>( foldersMerge ),
                                    FolderDest = folderDest
                                    };

      WelmeLio.Core.Architecture.Interface.ITracker<FolderMergeResult> iTracker
        = _backProcessor.Start<FolderMergeAction,
          FolderMergeParams,
          FolderMergeResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues TagDeleteAction over a snapshot of the tags; a null argument throws before queuing.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<TagDeleteResult> StartTagDelete( IEnumerable<Tag> tags, Action<WelmeLio.Core.Architecture.Interface.ITracker<TagDeleteResult>> actComplete = null )
      {
      TagDeleteParams spParams = new TagDeleteParams
                                   {
                                   Exchange = this,
                                   Tags = new List<Tag>( tags )
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<TagDeleteResult> iTracker
        = _backProcessor.Start<TagDeleteAction,
          TagDeleteParams,
          TagDeleteResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues TagUpdateAction for one Tag, passed by reference.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<TagUpdateResult> StartTagUpdate( Tag tag, Action<WelmeLio.Core.Architecture.Interface.ITracker<TagUpdateResult>> actComplete = null )
      {
      TagUpdateParams spParams = new TagUpdateParams
                                   {
                                   Exchange = this,
                                   Tag = tag
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<TagUpdateResult> iTracker
        = _backProcessor.Start<TagUpdateAction,
          TagUpdateParams,
          TagUpdateResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues TagMergeAction. The params and result types are named TagMerges while the action is
    /// TagMergeAction. The tags are snapshotted, and strNewName goes into NewName unchecked.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<TagMergesResult> StartTagMerge( IEnumerable<Tag> tags, string strNewName, Action<WelmeLio.Core.Architecture.Interface.ITracker<TagMergesResult>> actComplete = null )
      {
      TagMergesParams spParams = new TagMergesParams
                                   {
                                   Exchange = this,
                                   NewName = strNewName,
                                   Tags = new List<Tag>( tags )
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<TagMergesResult> iTracker
        = _backProcessor.Start<TagMergeAction,
          TagMergesParams,
          TagMergesResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// This is the only Start method whose actComplete has no default, and it comes before
    /// notifyChange, so callers must pass a callback or an explicit null. notifyChange becomes the
    /// params' Notify flag.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<TagRemoveEmptyResult> StartTagRemoveEmpty( Action<WelmeLio.Core.Architecture.Interface.ITracker<TagRemoveEmptyResult>> actComplete, bool notifyChange)
      {
      TagRemoveEmptyParams spParams = new TagRemoveEmptyParams
                                   {
                                   Exchange = this,
                                   Notify = notifyChange
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<TagRemoveEmptyResult> iTracker
        = _backProcessor.Start<TagRemoveEmptyAction,
          TagRemoveEmptyParams,
          TagRemoveEmptyResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues TagRemoveDuplicateAction, carrying only the exchange.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<TagRemoveDuplicateResult> StartTagRemoveDuplicate( Action<WelmeLio.Core.Architecture.Interface.ITracker<TagRemoveDuplicateResult>> actComplete = null )
      {
      TagRemoveDuplicateParams spParams = new TagRemoveDuplicateParams
                                   {
                                   Exchange = this
                                   };

      WelmeLio.Core.Architecture.Interface.ITracker<TagRemoveDuplicateResult> iTracker
        = _backProcessor.Start<TagRemoveDuplicateAction,
          TagRemoveDuplicateParams,
          TagRemoveDuplicateResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues LinksDeleteAction with a SourceSelection value and a snapshot of the links. The
    /// selection is stored as given.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<LinksDeleteResult> StartDeleteLinks( SourceSelection sourceSelection, IEnumerable<LinkURL> linkUrls, Action<WelmeLio.Core.Architecture.Interface.ITracker<LinksDeleteResult>> actComplete = null )
      {
      LinksDeleteParams spParams = new LinksDeleteParams
                                  {
                                  Exchange = this,
                                  Selection = sourceSelection,
                                  Links = new List<LinkURL>( linkUrls ),
                                  };

      WelmeLio.Core.Architecture.Interface.ITracker<LinksDeleteResult> iTracker
        = _backProcessor.Start<LinksDeleteAction,
          LinksDeleteParams,
          LinksDeleteResult>( spParams, actComplete );

      return iTracker;
      }

    /// <summary>
    /// Queues LinksMoveFolderAction. The parameter names map to different property names:
    /// strSourcePath becomes PathSource, strDestPath becomes FolderDest, moveLinks becomes Move,
    /// and consolidate becomes Consolidate. The links are snapshotted into LinksMove.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<LinksMoveFolderResult> StartMoveLinks(   string    strSourcePath, string strDestPath, 
                                                                                                    IEnumerable<LinkURL>    linkUrls,
                                                                                                    bool    moveLinks, bool consolidate,
                                                                                                    Action<WelmeLio.Core.Architecture.Interface.ITracker<LinksMoveFolderResult>> actComplete = null )
      {
      LinksMoveFolderParams spParams = new LinksMoveFolderParams
                               {
                               Exchange = this,
                               LinksMove = new List<LinkURL>( linkUrls ),
                               PathSource = strSourcePath,
                               FolderDest = strDestPath,
                               Consolidate = consolidate,
                               Move = moveLinks
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<LinksMoveFolderResult> iTracker
        = _backProcessor.Start<LinksMoveFolderAction,
          LinksMoveFolderParams,
          LinksMoveFolderResult>( spParams, actComplete );

      return iTracker;
      }

    /// <summary>
    /// Queues LinksMakeDomainAction with a snapshot of the links and the moveLinks flag stored as
    /// Move.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeDomainResult> StartMakeDomainLinks(   IEnumerable<LinkURL>    linkUrls,
                                                                                                         bool    moveLinks,
                                                                                                         Action<WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeDomainResult>> actComplete = null )
      {
      LinksMakeDomainParams spParams = new LinksMakeDomainParams
                               {
                               Exchange = this,
                               Links = new List<LinkURL>( linkUrls ),
                               Move = moveLinks
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeDomainResult> iTracker
        = _backProcessor.Start<LinksMakeDomainAction,
          LinksMakeDomainParams,
          LinksMakeDomainResult>( spParams, actComplete );

      return iTracker;
      }

    /// <summary>
    /// Queues LinksMakeOnlineAction. It has the same shape as StartMakeDomainLinks: snapshotted
    /// links plus a Move flag.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeOnlineResult> StartMakeOnlineLinks(   IEnumerable<LinkURL>    linkUrls,
                                                                                                         bool    moveLinks,
                                                                                                         Action<WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeOnlineResult>> actComplete = null )
      {
      LinksMakeOnlineParams spParams = new LinksMakeOnlineParams
                               {
                               Exchange = this,
                               Links = new List<LinkURL>( linkUrls ),
                               Move = moveLinks
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeOnlineResult> iTracker
        = _backProcessor.Start<LinksMakeOnlineAction,
          LinksMakeOnlineParams,
          LinksMakeOnlineResult>( spParams, actComplete );

      return iTracker;
      }

    /// <summary>
    /// Queues LinksMakeActiveAction. The links are snapshotted into LinksActive, strDestPath goes
    /// to FolderDest, and fromMeta and consolidate become FromMeta and Consolidate.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeActiveResult> StartMakeActiveLinks(   string    strDestPath, 
                                                                                                          IEnumerable<LinkURL>    linkUrls,
                                                                                                          bool    fromMeta, bool consolidate,
                                                                                                          Action<WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeActiveResult>> actComplete = null )
      {
      LinksMakeActiveParams spParams = new LinksMakeActiveParams
                               {
                               Exchange = this,
                               LinksActive = new List<LinkURL>( linkUrls ),
                               FolderDest = strDestPath,
                               Consolidate = consolidate,
                               FromMeta = fromMeta                               
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<LinksMakeActiveResult> iTracker
        = _backProcessor.Start<LinksMakeActiveAction,
          LinksMakeActiveParams,
          LinksMakeActiveResult>( spParams, actComplete );

      return iTracker;
      }

    /// <summary>
    /// Queues ImportExtractDirectAction, which receives source paths, optional source text, an
    /// ImportSource, a target path and the useSourcePath flag.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportExtractDirectResult> StartImportExtractDirect( List<string>         sourcePaths,
                                                                                                              string               strSourceText,
                                                                                                              ImportSource         importSource,
                                                                                                              string               targetPath,
                                                                                                              bool                 useSourcePath,
                                                                                                              Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportExtractDirectResult>> actComplete = null )
      {
      // sourcePaths.ToArray() is an instance call, so a null list throws NullReferenceException
      // here, and the array is a new copy taken now. An empty strSourceText is normalized to null,
      // so "" and null both arrive as null, while "abc" passes through.
      ImportExtractDirectParams spParams = new ImportExtractDirectParams()
                                          {
                                          Exchange      = this,
                                          ImportSource  = importSource,
                                          SourcePaths   = sourcePaths.ToArray(),
                                          SourceText    = string.IsNullOrEmpty(strSourceText) ? null : strSourceText,
                                          TargetPath    = targetPath,
                                          UseSourcePath = useSourcePath
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportExtractDirectResult> iTracker
        = _backProcessor.Start<ImportExtractDirectAction,
          ImportExtractDirectParams,
          ImportExtractDirectResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues ImportUpdateAction for the selected links, with a destination folder string and a
    /// destination tags string.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportUpdateResult> StartImportUpdate(   ReadOnlySet<LinkEx>   linksSelected, 
                                                                                                    string                strDestFolder,
                                                                                                    string                strDestTags,
                                                                                                    Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportUpdateResult>> actComplete = null )
      {
      // SecretManager is read from _linkerDocument.Secrets at call time, so the document must
      // still be set. The ReadOnlySet of selected links is passed as given, and this method makes
      // no copy of it.
      ImportUpdateParams spParams = new ImportUpdateParams
                               {
                               Exchange     = this,
                               SecretManager = _linkerDocument.Secrets,
                               LinksSelected  = linksSelected,
                               DestFolder   = strDestFolder,
                               DestTags     = strDestTags,
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportUpdateResult> iTracker
        = _backProcessor.Start<ImportUpdateAction,
          ImportUpdateParams,
          ImportUpdateResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues ImportTagsAction. The ReadOnlySet of tags is stored by reference as TagsImport.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportTagsResult> StartImportTags( ReadOnlySet<Tag>   tagsImport, 
                                                                                              Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportTagsResult>> actComplete = null )
      {
      ImportTagsParams spParams = new ImportTagsParams
                               {
                               Exchange     = this,
                               TagsImport  = tagsImport
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportTagsResult> iTracker
        = _backProcessor.Start<ImportTagsAction,
          ImportTagsParams,
          ImportTagsResult>( spParams, actComplete );
      return iTracker;
      }


    /// <summary>
    /// Queues ExportAction with the chosen links, an ExportSource, source and target paths, an
    /// ExportFormat, a folder-tree flag and ExportOptions.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ExportResult> StartExport( 
                                                                          IEnumerable<LinkURL>               linkUrls,
                                                                          ExportSource                       exportSource,
                                                                          string                             strSourcePath, 
                                                                          string                             strTargetPath, 
                                                                          ExportFormat                       exportFormat,
                                                                          bool                               bIncludeFolderTree, 
                                                                          Exchange.Export.Helper.ExportOptions               exportOptions,
                                                                          Action<WelmeLio.Core.Architecture.Interface.ITracker<ExportResult>> actComplete = null )
      {
      // Like StartImportUpdate, this reads _linkerDocument.Secrets now. A null linkUrls stays null
      // in SelectedLinks, while a non-null sequence is snapshotted into a new list; what null
      // selects is left to ExportAction.
      ExportParams spParams = new ExportParams
                                {
                                Exchange           = this,
                                SecretManager      = _linkerDocument.Secrets,
                                SelectedLinks      = linkUrls == null ? null : new List<LinkURL>(linkUrls),
                                ExportSource       = exportSource,
                                SourcePath         = strSourcePath,
                                TargetPath         = strTargetPath,
                                ExportFormat       = exportFormat,
                                IncludeFolderTree  = bIncludeFolderTree,
                                ExportOptions      = exportOptions
                                };

      WelmeLio.Core.Architecture.Interface.ITracker<ExportResult> iTracker
        = _backProcessor.Start<ExportAction,
          ExportParams,
          ExportResult>( spParams, actComplete );

      return iTracker;
      }

    /// <summary>
    /// Queues ImportDirectAction. The LinkExCollection is stored by reference as LinkSource, next
    /// to the target path and the useSourcePath flag.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportDirectResult> StartImportDirect( string                 strTargetPath,
                                                                                                 Exchange.Model.LinkExCollection   linkExCollection,
                                                                                                 bool                   useSourcePath,
                                                                                                 Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportDirectResult>> actComplete = null )
      {
      ImportDirectParams spParams = new ImportDirectParams
                               {
                               Exchange        = this,
                               LinkSource      = linkExCollection,
                               TargetPath      = strTargetPath,
                               UseSourcePath   = useSourcePath
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportDirectResult> iTracker
        = _backProcessor.Start<ImportDirectAction,
          ImportDirectParams,
          ImportDirectResult>( spParams, actComplete );
      return iTracker;
      }


    /// <summary>
    /// Queues ImportFileSystemAction for the given source, which is stored as Source.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportFileSystemResult> StartImportFileSystem( string                        strTargetPath,
                                                                                                          string                        strSource,
                                                                                                          Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportFileSystemResult>> actComplete = null )
      {
      // Unlike the other imports, the target path is split on the calling thread. LocationParser
      // derives a folders location and a tags location from it.
      Navigation.LocationParser lp = new Navigation.LocationParser( strTargetPath );
      string strDestRoot   = lp.MakeFoldersLocation();      
      string strDestTags = lp.MakeTagsLocation();      

      // Only the two derived locations reach the action, as DestFolder and DestTags; the raw
      // strTargetPath itself is not passed on.
      ImportFileSystemParams spParams = new ImportFileSystemParams
                               {
                               Exchange        = this,
                               Source      = strSource,
                               DestFolder   = strDestRoot,
                               DestTags = strDestTags,
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportFileSystemResult> iTracker
        = _backProcessor.Start<ImportFileSystemAction,
          ImportFileSystemParams,
          ImportFileSystemResult>( spParams, actComplete );
      return iTracker;
      }


    /// <summary>
    /// Queues ImportXMLAction. strSource is stored as SourceText, and strTargetPath is stored
    /// unparsed as TargetPath.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportXMLResult> StartImportXML( string                        strTargetPath,
                                                                                             string                        strSource,
                                                                                             Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportXMLResult>> actComplete = null )
      {
      ImportXMLParams spParams = new ImportXMLParams
                               {
                               Exchange      = this,
                               SourceText    = strSource,
                               TargetPath    = strTargetPath
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportXMLResult> iTracker
        = _backProcessor.Start<ImportXMLAction, ImportXMLParams, ImportXMLResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues ImportTextAction. The anchor location, source text, TextDisposition and target path
    /// are copied one-to-one into the params.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ImportTextResult> StartImportText(string                        strTargetPath,
                                                                                              string                        strAnchorLocation,
                                                                                              string                        strSource,
                                                                                              Exchange.Constant.TextDisposition  textDisposition,
                                                                                              Action<WelmeLio.Core.Architecture.Interface.ITracker<ImportTextResult>> actComplete = null )
      {
      ImportTextParams spParams = new ImportTextParams
                               {
                               Exchange         = this,
                               AnchorLocation   = strAnchorLocation,
                               SourceText       = strSource,
                               Disposition      = textDisposition,
                               TargetPath       = strTargetPath
                               };

      WelmeLio.Core.Architecture.Interface.ITracker<ImportTextResult> iTracker
        = _backProcessor.Start<ImportTextAction, ImportTextParams, ImportTextResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues ConstructBrowserLinksAction with a source folder string and a destination tags
    /// string.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ConstructBrowserLinksResult> StartConstructBrowserLinks( string                    sourceFolder,
                                                                                                                  string                    destTags,
                                                                                                                  Action<WelmeLio.Core.Architecture.Interface.ITracker<ConstructBrowserLinksResult>> actComplete = null )
      {
      ConstructBrowserLinksParams spParams = new ConstructBrowserLinksParams
                                          {
                                          Exchange        = this,
                                          SourceFolder    = sourceFolder,
                                          DestTags        = destTags
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<ConstructBrowserLinksResult> iTracker
        = _backProcessor.Start<ConstructBrowserLinksAction, ConstructBrowserLinksParams, ConstructBrowserLinksResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues ConstructLocationPushAction. It takes the construct path, a source path and a move
    /// flag; no link list is involved.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ConstructLocationPushResult> StartConstructLocationPush( string                          pathConstruct,
                                                                                                                    string                    pathSource, bool move,
                                                                                                                    Action<WelmeLio.Core.Architecture.Interface.ITracker<ConstructLocationPushResult>> actComplete = null )
      {
      ConstructLocationPushParams spParams = new ConstructLocationPushParams
                                          {
                                          Exchange        = this,
                                          PathConstruct   = pathConstruct,
                                          PathSource      = pathSource,
                                          Move            = move,
                                          };

      WelmeLio.Core.Architecture.Interface.ITracker<ConstructLocationPushResult> iTracker
        = _backProcessor.Start<ConstructLocationPushAction, ConstructLocationPushParams, ConstructLocationPushResult>( spParams, actComplete );
      return iTracker;
      }


    /// <summary>
    /// Queues ConstructLinksPushAction. The links are snapshotted into LinksMove, and strSourcePath
    /// is stored as PathSource next to the construct path and the bMove flag.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ConstructLinksPushResult> StartConstructLinksPush( string                          pathConstruct,
                                                                                                              string                          strSourcePath,
                                                                                                              IEnumerable<LinkURL>            linkUrls, bool bMove,
                                                                                                              Action<WelmeLio.Core.Architecture.Interface.ITracker<ConstructLinksPushResult>> actComplete = null )
      {
      ConstructLinksPushParams spParams = new ConstructLinksPushParams
                                            {
                                            Exchange        = this,
                                            PathConstruct   = pathConstruct,
                                            LinksMove       = new List<LinkURL>(linkUrls),
                                            PathSource      = strSourcePath,
                                            Move            = bMove,
                                            };

      WelmeLio.Core.Architecture.Interface.ITracker<ConstructLinksPushResult> iTracker
        = _backProcessor.Start<ConstructLinksPushAction,
          ConstructLinksPushParams,
          ConstructLinksPushResult>( spParams, actComplete );
      return iTracker;
      }

    /// <summary>
    /// Queues ConstructLinksPullAction, the mirror of StartConstructLinksPush. Here the path
    /// argument is a destination stored as PathDest, not PathSource, and the links are still
    /// snapshotted into LinksMove.
    /// </summary>
    public WelmeLio.Core.Architecture.Interface.ITracker<ConstructLinksPullResult> StartConstructLinksPull( string                          pathConstruct,
                                                                                                              string                          strDestPath,
                                                                                                              IEnumerable<LinkURL>            linkUrls, bool bMove,
                                                                                                              Action<WelmeLio.Core.Architecture.Interface.ITracker<ConstructLinksPullResult>> actComplete = null )
      {
      ConstructLinksPullParams spParams = new ConstructLinksPullParams
                                            {
                                            Exchange        = this,
                                            PathConstruct   = pathConstruct,
                                            LinksMove       = new List<LinkURL>(linkUrls),
                                            PathDest        = strDestPath,
                                            Move            = bMove,
                                            };

      WelmeLio.Core.Architecture.Interface.ITracker<ConstructLinksPullResult> iTracker
        = _backProcessor.Start<ConstructLinksPullAction,
          ConstructLinksPullParams,
          ConstructLinksPullResult>( spParams, actComplete );
      return iTracker;
      }

    }
  }
