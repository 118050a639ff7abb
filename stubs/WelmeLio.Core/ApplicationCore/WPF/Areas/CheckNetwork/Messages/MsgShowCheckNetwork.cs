// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages
{
    /// <summary>Checks the network connection, showing the result always or only when there is something to say.</summary>
    public class MsgShowCheckNetwork
    {
        public MsgShowCheckNetwork(bool bShowAlways)
        {
            ShowAlways = bShowAlways;
        }

        public bool ShowAlways { get; }
    }
}
