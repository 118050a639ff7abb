/*
 * Imports a Linkman XML file. The XML parser streams the text into a LinkExtractorLinkman that
 * writes into the target's link collection. While parsing, the target sits at the source's offset
 * path and then inside a folder named from the host and path of the source name.
 */
using System.IO;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.WEB.WebAddress;
using VelriTro.Engine.Exchange.Import.Common;
using VelriTro.Engine.Exchange.Import.Interfaces;

namespace VelriTro.Engine.Exchange.Import.Parser
{
   public class ParserTextLinkman : ParserText
   {
      public ParserTextLinkman(IBufferTarget parserTarget)
         : base(parserTarget)
      {
      }

      public override void ParseText(WelmeLio.Core.Architecture.Interface.IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
      {
         XMLParser parserXML = new XMLParser();
         Url urlHost = new Url(srcSupplier.Name, "http");

         monitor.SetMessageTemplate(srcSupplier.Name);

         // Stops before the target is moved when the monitor is no longer running.
         if (!monitor.Running)
         {
            return;
         }

         // we want to process the file from the point we are
         Target.MoveTo(srcSupplier.OffsetPath);
         Target.Enter(urlHost.HostAndPath());

         LinkExtractorLinkman linkExtractorLinkman = new LinkExtractorLinkman(Target.Links);

         // The delegate lets the XML parser poll for cancellation.
         parserXML.ProcessSource(textReader, linkExtractorLinkman, () => monitor.Running);

         // Leaves the folder entered before parsing.
         Target.Exit();
      }
   }
}
