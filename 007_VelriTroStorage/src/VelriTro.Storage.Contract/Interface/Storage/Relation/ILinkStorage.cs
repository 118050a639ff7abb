/*
 * Declares the main per-link store, grouped into link records, general counts, logs, notes, meta
 * and content, with many members addressing a link through ILinkID. Several writes come as a
 * single-link overload and a sequence overload, and UpdateLinksModified can be driven by links, by
 * tags or by folders.
 */
using System.Collections.Generic;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface ILinkStorage
    {
        // LINK

        LinkEdit OpenLink(string strURL);
        LinkEdit OpenLink(ILinkID linkUrl);
        /// <summary>
        /// The out flag lets the caller tell whether the returned LinkEdit was newly created or
        /// already existed.
        /// </summary>
        LinkEdit OpenCreateLink(string strURL, out bool linkCreated);
        LinkEdit OpenCreateLink(ILinkID linkUrl, out bool linkCreated);
        void SaveLink(LinkEdit linkSave);
        void DeleteLink(ILinkID linkUrl);
        /// <summary>
        /// The rating parameter is a nullable int, so null is a legal value.
        /// </summary>
        void UpdateLinkPageRating(ILinkID linkUrl, int? intRating);
        void UpdateLinkPageRating(IEnumerable<ILinkID> linkUrls, int? intRating);
        void UpdateLinkSiteRating(ILinkID linkUrl, int? intRating);
        void UpdateLinkSiteRating(IEnumerable<ILinkID> linkUrls, int? intRating);
        void UpdateLinksModified(IEnumerable<ILinkID> enumLinks);
        void UpdateLinksModified(IEnumerable<Tag> enumTags);
        void UpdateLinksModified(IEnumerable<Folder> enumFolders);

        // General Information
        long? FetchLastChangeID(ILinkID linkUrl);
        /// <summary>
        /// The return type is nullable, so an implementation can return no count.
        /// </summary>
        int? FetchCount();

        // LOG

        List<PageLog> FetchLog(ILinkID linkUrl);
        void AddLog(ILinkID linkUrl, LinkLogType logType, string strEntry);
        void AddLog(IEnumerable<ILinkID> linkUrls, LinkLogType logType, string strEntry);
        /// <summary>
        /// Both the links and the log types are sequences, so a single call can clear several types
        /// across several links.
        /// </summary>
        void ClearLog(IEnumerable<ILinkID> linkUrls, IEnumerable<LinkLogType> logTypes);
        void ClearAllLogs();

        // NOTE

        PageNote FetchNote(ILinkID linkUrl);
        List<PageNote> FetchNotes(bool secretOnly);
        void UpdateNote(PageNote linkUpdate);
        void UpdateNote(LinkNote linkUpdate);
        void UpdateNote(ILinkID linkUrl, string strNote);
        /// <summary>
        /// Takes raw bytes, while the UpdateNote overloads take a string or a note object.
        /// </summary>
        void UpdateNoteSecret(ILinkID linkUrl, byte[] noteSecret);
        void DeleteAllNotesSecret();

        // META

        List<OnlineMeta> FetchMeta(ILinkID linkUrl);
        List<OnlineMeta> FetchMeta(ILinkID linkUrl, string metaID);
        void AddMeta(ILinkID linkUrl, IEnumerable<OnlineMeta> enumMeta);
        void ClearMeta(ILinkID linkUrl);
        void ClearMeta(IEnumerable<ILinkID> linkUrls);
        void DeleteAllMeta();

        // CONTENT

        OnlineContent FetchContent(ILinkID linkUrl, LinkContentType contentType);
        void UpdateContent(ILinkID linkUrl, string strContent, LinkContentType contentType);
        void DeleteAllContent();
    }
}
