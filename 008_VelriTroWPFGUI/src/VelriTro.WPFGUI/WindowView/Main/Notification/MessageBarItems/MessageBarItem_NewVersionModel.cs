using WelmeLio.ApplicationCore.Boot.Interfaces;

using VelriTro.WPFGUI.WindowView.Main.Notification.Interface;
using VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar;

namespace VelriTro.WPFGUI.WindowView.Main.Notification.MessageBarItems
  {
  /// <summary>
  /// This is a message bar (View-ViewModel Pair) that appear along the bottom of the document window
  /// in which it will inform the user about a new version that is available for download and install
  /// It will treat the user with irrithation if the user keeps skipping this message which is not the same as declining
  /// when eventually the user comes to the point whee then user declines the optionm then the message wil close ans be displayed with
  /// the details in the 'AboutWindow' and only shows abs an update option in the 'OptionWindow'
  /// </summary>
  public class MessageBarItem_NewVersionModel
    : MessageBarItemModel
    , IMessageBarItem
    {
    /// <summary>
    /// Built by MessageBarHostModel.ShowNewVersionMessage, which passes itself as the host.
    /// </summary>
    public MessageBarItem_NewVersionModel ( IMessageBarHost messageBarHost ) :
            base ( messageBarHost )
      {
      }

    /// <summary>
    /// Exposes the same host reference as the base property. It becomes null after disposal.
    /// </summary>
    public new IMessageBarHost MessageBar => base.MessageBar;
    }
  }
