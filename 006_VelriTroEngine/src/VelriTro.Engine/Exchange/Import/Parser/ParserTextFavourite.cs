/*
 * Imports one link from an Internet shortcut file. The whole text is split into name/value
 * entries, and the "url" entry becomes one link. That link is named after the source file and
 * placed at the source's offset path.
 */
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;
using System.Collections.Generic;
using System.IO;

namespace VelriTro.Engine.Exchange.Import.Parser
{
    public class ParserTextFavourite : ParserText
    {
        #region Members

        /// <summary>
        /// The exit modes tell the header parser where an entry's value stops.
        /// </summary>
        private readonly ParameterHeaderParser _headerParser = new ParameterHeaderParser(ParameterHeaderParser.ExitMode.DoubleQuote | ParameterHeaderParser.ExitMode.Comma);

        #endregion

        #region Constructors

        public ParserTextFavourite(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        #endregion

        #region Methods (ParserText)

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            ParameterBag parameterBag = new ParameterBag();

            monitor.SetMessageTemplate(srcSupplier.Name);
            Target.MoveTo(srcSupplier.OffsetPath);

            IEnumerable<ParameterHeaderParser.Entry> entries = _headerParser.ProcessExpression(textReader.ReadToEnd());
            foreach (ParameterHeaderParser.Entry entry in entries)
            {
                // A later entry with the same name overwrites an earlier one.
                parameterBag[entry.Name] = entry.Value;
            }

            LinkEx linkEx = Target.AddLink(new Url(parameterBag["url"], "http"));
            // The name comes from the file name, so "News.url" gives "News". If the target returns
            // null, there is nothing to name.
            if (linkEx != null)
                linkEx.Name = Path.GetFileNameWithoutExtension(srcSupplier.Name);
        }

        #endregion
    }
}
