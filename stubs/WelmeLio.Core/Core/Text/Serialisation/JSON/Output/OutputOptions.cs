// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Text.Serialisation.JSON.Output
{
    /// <summary>How JSON.EncodeTo writes.</summary>
    public class OutputOptions
    {
        /// <summary>
        /// Writes the extensions that let the text be read back without knowing its type: a "$type" member (full type
        /// name and assembly) on the top object and on every object whose type differs from the declared one.
        /// </summary>
        public bool UseExtensions { get; set; } = true;
    }
}
