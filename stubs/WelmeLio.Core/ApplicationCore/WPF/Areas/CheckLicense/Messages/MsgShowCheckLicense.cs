// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages
{
    /// <summary>Checks the product's licence, showing the result always or only when there is something to say.</summary>
    public class MsgShowCheckLicense
    {
        public MsgShowCheckLicense(bool bShowAlways)
        {
            ShowAlways = bShowAlways;
        }

        public bool ShowAlways { get; }
    }
}
