/*
 * Base for import parsers that read a text source and hand the links they find to a buffer target.
 * The constructor stores the target and fetches the application's MIME type map. Subclasses
 * implement ParseText and reach both values through Target and MimeTypes.
 */
using VelriTro.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Interfaces;
using System.IO;

namespace VelriTro.Engine.Exchange.Import.Parser
{
    public abstract class ParserText : IParserText
    {
        #region Members (Instance)

        private readonly IBufferTarget _parserTarget;
        private readonly MIMETypeFileMap _mimeTypeFileMap;

        #endregion

        #region Abstract Methods

        public abstract void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader);

        #endregion

        #region Constructors

        protected ParserText(IBufferTarget parserTarget)
        {
            _parserTarget = parserTarget;

            // If no MIME service is registered, MimeTypes stays null.
            IAppMIMEService mimeService = ZoneApplication.Current.Services.FindFirst<IAppMIMEService>();
            if (mimeService != null)
            {
                _mimeTypeFileMap = mimeService.MimeTypes;
            }
        }

        #endregion

        #region Method (Helper)

        /// <summary>
        /// Closes the target that was passed to the constructor.
        /// </summary>
        public void Close()
        {
            _parserTarget.Close();
        }

        public IBufferTarget Target
        {
            get { return _parserTarget; }
        }

        public MIMETypeFileMap MimeTypes
        {
            get { return _mimeTypeFileMap; }
        }

        #endregion
    }
}
