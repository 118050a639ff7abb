/*
 * Carries the inputs for editing one link: the document, a location resolved against that
 * document's storage, a construct flag, an optional parsed existing URL and an optional callback.
 * The shorter constructors chain to the full one, with false, null or no callback for the
 * arguments they omit. IsNew reports whether a URL is held. HasLinkURLChanged compares the site
 * and page ids of the held URL with those of a LinkEdit, UpdateLinkURL replaces the held URL from
 * a LinkEdit, and NotifyLinkChanged forwards link ids to the callback.
 */
using System;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.WPFGUI.WindowView.EditLink.Params;

public class EditLinkParams
{
   private readonly VelriTro.Engine.Document.VelriTroDocument                     _linkerDocument;
   private readonly VelriTro.Engine.Navigation.Location                          _locationEdit;
   private readonly bool                                                        _isConstruct;
   /// <summary>
   /// Not readonly because UpdateLinkURL replaces it after construction.
   /// </summary>
   private          VelriTro.Storage.Contract.Structure.LinkURL                 _linkUrl;
   private readonly Action<VelriTro.Storage.Contract.Interface.Common.ILinkID[]> _actionUpdateCallback;


   public EditLinkParams(VelriTro.Engine.Document.VelriTroDocument linkerDocument, string strLocation
      ) : this(linkerDocument, strLocation, false, null, null) {
   }

   public EditLinkParams(VelriTro.Engine.Document.VelriTroDocument linkerDocument, string strLocation, bool isConstruct
      ) : this(linkerDocument, strLocation, isConstruct, null, null) {
   }

   public EditLinkParams(VelriTro.Engine.Document.VelriTroDocument linkerDocument, string strLocation,
                         Action<ILinkID[]> actionUpdateCallback
      ) : this(linkerDocument, strLocation, false, null, actionUpdateCallback) {
   }

   public EditLinkParams(VelriTro.Engine.Document.VelriTroDocument linkerDocument, string strLocation, bool isConstruct,
                         Action<ILinkID[]> actionUpdateCallback
      ) : this(linkerDocument, strLocation, isConstruct, null, actionUpdateCallback) {
   }

   public EditLinkParams(VelriTro.Engine.Document.VelriTroDocument linkerDocument, string strLocation, string strURL,
                         Action<ILinkID[]> actionUpdateCallback
      ) : this(linkerDocument, strLocation, false, strURL, actionUpdateCallback) {
   }

   public EditLinkParams(VelriTro.Engine.Document.VelriTroDocument linkerDocument, string strLocation, bool isConstruct, string strURL,
                         Action<ILinkID[]> actionUpdateCallback) {
      _linkerDocument = linkerDocument;
      _actionUpdateCallback = actionUpdateCallback;

      // The location is built from the document's storage, so linkerDocument must be non-null.
      _locationEdit = new VelriTro.Engine.Navigation.Location(_linkerDocument.VelriTroStorage, strLocation, false);
      _isConstruct  = isConstruct;

      // A null, empty or whitespace URL leaves _linkUrl null, which makes IsNew return true.
      if (!string.IsNullOrWhiteSpace(strURL)) {
         _linkUrl = VelriTro.Storage.Contract.Structure.LinkURL.TryParse(strURL);
      }
   }


   public VelriTro.Engine.Document.VelriTroDocument Document => _linkerDocument;

   public VelriTro.Engine.Navigation.Location Location => _locationEdit;

   public VelriTro.Storage.Contract.Structure.LinkURL Link => _linkUrl;

   /// <summary>
   /// Returns an empty string rather than null when no link is held.
   /// </summary>
   public string LinkLocation => _linkUrl != null ? _linkUrl.FullPath : string.Empty;

   public bool IsConstruct => _isConstruct;


   public bool IsNew() {
      return _linkUrl == null;
   }

   /// <summary>
   /// A null edit counts as unchanged and a missing current link counts as changed; otherwise the
   /// method compares the site id and the page id.
   /// </summary>
   public bool HasLinkURLChanged(VelriTro.Storage.Contract.Model.Storage.LinkEdit linkEdit) {
      if (linkEdit == null)
         return false;

      if (_linkUrl == null)
         return true;

      return _linkUrl.SiteID != linkEdit.Site.ID || _linkUrl.PageID != linkEdit.Page.ID;
   }

   public void UpdateLinkURL(VelriTro.Storage.Contract.Model.Storage.LinkEdit linkEdit) {
      _linkUrl = new VelriTro.Storage.Contract.Structure.LinkURL(linkEdit);
   }

   /// <summary>
   /// The callback is optional; without one, the call does nothing.
   /// </summary>
   public void NotifyLinkChanged(ILinkID[] linkIDs) {
      if (_actionUpdateCallback != null) {
         _actionUpdateCallback(linkIDs);
      }
   }
}
