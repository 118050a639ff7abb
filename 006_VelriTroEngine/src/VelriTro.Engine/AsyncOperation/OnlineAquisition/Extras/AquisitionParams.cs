/*
 * Immutable bundle passed as the parameter of each queued fetch, holding the kind of acquisition
 * requested and the MIME map; the factory switches on the kind and ResultLinksAquired reads the
 * map.
 */
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras
{
    public class AquisitionParams
    {
        /// <summary>
        /// Each value selects one branch in AquisitionResultFactory.CreateFetchResult.
        /// </summary>
        public enum Type
        {
            Page,
            PageDisplay,
            Image,            
            Analysis,
            Links
        }

        private readonly Type _analysisType;
        private readonly MIMETypeFileMap _mimeTypeFileMap;

        /// <summary>
        /// Internal, so only code in this assembly builds these.
        /// </summary>
        internal AquisitionParams(Type analysisType, MIMETypeFileMap mimeTypeFileMap)
        {
            _analysisType = analysisType;
            _mimeTypeFileMap = mimeTypeFileMap;
        }

        public Type AnalysisType
        {
            get { return _analysisType; }
        }

        public MIMETypeFileMap MIMETypes
        {
            get { return _mimeTypeFileMap; }
        }
    }
}
