/*
 * Base class for exchange adapters that pairs a configuration with a container. Subclasses decide
 * which source and target they create. CreateReader builds the encoding from the configuration,
 * asks the container for a reader and opens it.
 */
using System.Text;

using VelriTro.Engine.ExchangeEdit.Helper;
using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Adapter
{
    public abstract class AdaptorBase<TConfiguration, TContainer> : IAdapter
        where TConfiguration : IConfiguration
        where TContainer : IContainer
    {
        private readonly TConfiguration _configuration;
        private readonly TContainer _container;
        public AdaptorBase(TConfiguration configuration, TContainer container)
        {
            _configuration = configuration;
            _container = container;
        }


        public TConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
        }
        public TContainer Container
        {
            get
            {
                return _container;
            }
        }
        /// <summary>
        /// The explicit IAdapter members return the same two fields typed as the interfaces.
        /// </summary>
        IConfiguration IAdapter.Configuration
        {
            get
            {
                return _configuration;
            }
        }
        IContainer IAdapter.Container
        {
            get
            {
                return _container;
            }
        }


        public abstract ISource CreateSource();
        public abstract ITarget CreateTarget();


        public IReaderText CreateReader(bool detectEncoding)
        {
            // The helper receives the negation of detectEncoding.
            Encoding encCoding = EncodingHelper.CreateEncoding(this.Configuration, !detectEncoding);
            IReaderText reader = this.Container.CreateReader(encCoding);
            // Open is called with null here, so the returned reader is already open.
            reader.Open(null);

            return reader;
        }
    }
}
