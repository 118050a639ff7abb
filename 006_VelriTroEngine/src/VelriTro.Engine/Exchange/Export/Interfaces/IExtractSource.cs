/*
 * Read side of an export. It builds a LinkEx for one link, from either a link ID or a LinkEdit,
 * and four flags cover folders, tags, notes and secret notes. It also fetches the tags, folders,
 * note, secret note or content of one link separately.
 */
using System.Collections.Generic;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Export.Interfaces
{

  public interface IExtractSource
  {
    LinkEx GetLinkEx(ILinkID linkID, bool includeFolders, bool includeTags, bool includeNotes, bool includeNotesSecret);
    LinkEx GetLinkEx(LinkEdit linkEdit, bool includeFolders, bool includeTags, bool includeNotes, bool includeNotesSecret);
    IEnumerable<Tag> GetTags(ILinkID linkEdit);
    IEnumerable<string> GetFolders(ILinkID linkEdit);
    string GetNote(ILinkID linkEdit);
    string GetSecretNote(ILinkID linkEdit);
    string GetContent(ILinkID linkEdit);
  }
}
