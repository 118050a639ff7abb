/*
 * Adapter for CSV configurations that builds a CSV source and a CSV target.
 */
using VelriTro.Engine.ExchangeEdit.Configuration;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Source;
using VelriTro.Engine.ExchangeEdit.Target;

namespace VelriTro.Engine.ExchangeEdit.Adapter
{
    public class AdaptorCSV : AdaptorBase<ConfigurationCSV, IContainer>
    {
        public AdaptorCSV(ConfigurationCSV configuration, IContainer container) :
                base(configuration, container)
        {
        }


        /// <summary>
        /// Each call creates a new source bound to this adapter.
        /// </summary>
        public override ISource CreateSource()
        {
            return new SourceCSV(this);
        }

        public override ITarget CreateTarget()
        {
            return new TargetCSV(this);
        }
    }
}
