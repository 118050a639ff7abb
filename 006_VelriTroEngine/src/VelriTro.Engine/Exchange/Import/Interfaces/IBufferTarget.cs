/*
 * Collecting end of an import chain. Parsers add one Url or a whole LinkCollection here, move
 * between folders by path, enter and exit folders, and close the target.
 */
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Import.Interfaces
{
  public interface IBufferTarget
  {
    LinkExCollection Links { get; }
    LinkEx AddLink(Url urlLink);
    void AddLinks(LinkCollection linkCollection);
    bool MoveTo(string strFolderPath);
    bool Enter(string strFolder);
    bool Exit();
    void Close();
  }
}
