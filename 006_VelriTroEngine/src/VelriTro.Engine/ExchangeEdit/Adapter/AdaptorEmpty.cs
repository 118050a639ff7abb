/*
 * Adapter with plain configuration and container types that creates neither a source nor a target.
 */
using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Adapter
{
    public class AdaptorEmpty : AdaptorBase<IConfiguration, IContainer>
    {
        public AdaptorEmpty(IConfiguration configuration, IContainer container) :
                base(configuration, container)
        {
        }


        /// <summary>
        /// Both factories return null, so callers must handle a missing source and target.
        /// </summary>
        public override ISource CreateSource()
        {
            return null;
        }

        public override ITarget CreateTarget()
        {
            return null;
        }
    }
}
