/*
 * Imports a Netscape-style HTML bookmark file. The HTML parser streams the text into a
 * LinkExtractorNetscape that writes straight into the target's link collection. During parsing,
 * the target is positioned at the source's offset path and then entered into a folder named from
 * the host and path of the source name.
 */
using System.IO;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.WebAddress;
using VelriTro.Engine.Exchange.Import.Common;
using VelriTro.Engine.Exchange.Import.Interfaces;

namespace VelriTro.Engine.Exchange.Import.Parser
{
   public class ParserTextHTMLNetScape : ParserText
   {
      public ParserTextHTMLNetScape(IBufferTarget parserTarget)
         : base(parserTarget)
      {
      }

      public override void ParseText(WelmeLio.Core.Architecture.Interface.IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
      {
         HTMLParser parserHTML = new HTMLParser();
         Url urlHost = new Url(srcSupplier.Name, "http");

         monitor.SetMessageTemplate(srcSupplier.Name);

         // Returning here leaves the target's position unchanged when the import is already
         // stopped.
         if (!monitor.Running)
         {
            return;
         }

         // we want to process the file from the point we are
         Target.MoveTo(srcSupplier.OffsetPath);
         Target.Enter(urlHost.HostAndPath());

         LinkExtractorNetscape linkExtractorNetscape = new LinkExtractorNetscape(Target.Links);

         // The delegate lets the parser poll for cancellation while it reads.
         parserHTML.ProcessSource(textReader, linkExtractorNetscape, () => monitor.Running);

         // Steps the target back out of the folder entered above.
         Target.Exit();
      }
   }
}
