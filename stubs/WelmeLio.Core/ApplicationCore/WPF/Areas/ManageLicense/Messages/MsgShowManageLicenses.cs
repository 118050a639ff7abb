// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages
{
    /// <summary>Shows the licences held, for the user to manage.</summary>
    public class MsgShowManageLicenses
    {
    }
}
