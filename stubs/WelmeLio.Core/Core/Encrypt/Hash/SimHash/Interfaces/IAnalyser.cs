// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Encrypt.Hash.SimHash.Interfaces
{
    /// <summary>Measures how alike two texts are.</summary>
    public interface IAnalyser
    {
        /// <summary>From 0 (nothing alike) to 1 (the same).</summary>
        float GetLikenessValue(string strOne, string strTwo);
    }
}
