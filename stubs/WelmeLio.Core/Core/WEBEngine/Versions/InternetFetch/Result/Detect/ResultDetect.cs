// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.StateFlow;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect
{
    /// <summary>A resource whose existence was checked without reading its content.</summary>
    public class ResultDetect : ResultBase
    {
        public ResultDetect(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        /// <summary>True when the server answered with a success status.</summary>
        public bool Exists { get; private set; }

        /// <summary>Called once the answer is known.</summary>
        protected virtual void OnDetectComplete(bool bExists)
        {
        }

        internal void RaiseDetectComplete(bool bExists)
        {
            Exists = bExists;
            State = FetchState.Complete;
            OnDetectComplete(bExists);
        }
    }
}
