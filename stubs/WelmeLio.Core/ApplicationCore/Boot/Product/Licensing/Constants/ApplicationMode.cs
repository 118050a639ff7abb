// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants
{
    /// <summary>How the product runs under its licence.</summary>
    public enum ApplicationMode
    {
        /// <summary>No licence (the default, and all this stand-in gives): the mode DocumentCapabilities limits to 500 links.</summary>
        None = 0,

        /// <summary>A trial run.</summary>
        DEMO,

        /// <summary>The free edition.</summary>
        FREE
    }
}
