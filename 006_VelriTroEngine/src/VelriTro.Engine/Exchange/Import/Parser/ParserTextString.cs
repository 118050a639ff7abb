/*
 * Imports the URLs found in plain text into a folder named after the source, under the source's
 * offset path.
 */
using VelriTro.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Text.Parser;
using System.IO;

namespace VelriTro.Engine.Exchange.Import.Parser
{
    public class ParserTextString : ParserText
    {
        #region Members

        /// <summary>
        /// Passed to TextUrlParser. It is false when the one-argument constructor is used.
        /// </summary>
        private readonly bool _lineIsLink;

        #endregion

        #region Constructors

        public ParserTextString(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        public ParserTextString(IBufferTarget parserTarget, bool lineIsLink) : base(parserTarget)
        {
            _lineIsLink = lineIsLink;
        }

        #endregion

        #region Methods (ParserText)

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            TextUrlParser textUrlParser = new TextUrlParser(_lineIsLink);

            monitor.SetMessageTemplate(srcSupplier.Name);
            Target.MoveTo(srcSupplier.OffsetPath);
            Target.Enter(srcSupplier.Name);

            foreach (string strURL in textUrlParser.ProcessSource(textReader, () => monitor.Running))
            {
                // Stops adding links once the monitor stops. Exit still runs after the loop, so
                // the folder entered above is always left.
                if (!monitor.Running) break;
                Target.AddLink(new Url(strURL, "http"));
            }

            Target.Exit();
        }

        #endregion
    }
}
