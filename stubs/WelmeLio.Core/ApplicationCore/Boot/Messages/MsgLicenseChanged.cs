// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.Boot.Messages
{
    /// <summary>Sent to all in the application zone when the licences held have changed.</summary>
    public class MsgLicenseChanged
    {
    }
}
