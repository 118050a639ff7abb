namespace VelriTro.Engine.Exchange.Export.Source
{
    using WelmeLio.Core.Architecture.Interface;
    using VelriTro.Engine.Exchange.Export.Target;
    using VelriTro.Storage.Contract.Interface.Storage;
    using VelriTro.Storage.Contract.Interface.Storage.Relation;

    /// <summary>
    /// Represents the internal source link list.
    /// </summary>
    public abstract class InternalSource
    {
        private readonly IVelriTroStorage _linkerStorage; // Storage holding requested links.
        /// <summary>
        /// Fetched on the first use of EditLinkStorage and then kept for the life of this source.
        /// </summary>
        private ILinkStorage _linkEditStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSource" /> class.
        /// </summary>
        /// <param name="linkerStorage">The partitioned storage with the links.</param>
        protected InternalSource(IVelriTroStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
        }

        /// <summary>
        /// Gets the link storage for links.
        /// </summary>
        protected internal IVelriTroStorage VelriTroStorage
        {
            get { return _linkerStorage; }
        }

        /// <summary>
        /// Gets the edit storage object for links.
        /// </summary>
        protected ILinkStorage EditLinkStorage
        {
            get
            {
                // The storage is asked only while the cached value is null, so later calls reuse
                // the first non-null result.
                if (_linkEditStorage == null)
                {
                    _linkEditStorage = _linkerStorage.LinkEditStorage;
                }

                return _linkEditStorage;
            }
        }
        
        /// <summary>
        /// Exports this source.
        /// </summary>
        /// <param name="monitor">The monitor.</param>
        /// <param name="aExternalTargets">The external targets.</param>
        public abstract void Export(IMonitor monitor, params InternalTarget[] aExternalTargets);

        /// <summary>
        /// Deletes the source.
        /// </summary>
        public abstract void DeleteSource();
    }
}
