// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant
{
    /// <summary>What a column holds: free text (shown left-aligned) or numbers (shown right-aligned).</summary>
    public enum TextType
    {
        LargeText,
        Number,
    }
}
