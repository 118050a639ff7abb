// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages
{
    /// <summary>Shows the product's version and any newer one.</summary>
    public class MsgShowCheckVersion
    {
        /// <summary>Set by the handler: true when the user chose to install the newer version now.</summary>
        public bool? Success { get; set; }
    }
}
