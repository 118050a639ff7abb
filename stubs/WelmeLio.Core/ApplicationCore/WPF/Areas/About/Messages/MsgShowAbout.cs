// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Areas.About.Messages
{
    /// <summary>Shows the product's about box.</summary>
    public class MsgShowAbout
    {
    }
}
