using VelriTro.WPFGUI.WindowView.Main.Notification.Interface;

using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.ViewModel;

namespace VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar
  {
  /// <summary>
  /// This is the abstract/interface class for the set of notification View and ViewModel pair seen along the bottom of each window
  /// These message bar models will be hosted by the 'MessageBarHostModel' depending on status and context, 
  /// but at anychance only at most 1 message bar will be active and visible at any one time.
  /// 
  /// These message bars are designed to be display a message, and have the user to take a decision:
  ///  * update now, skip now, update later
  ///  * close email, save email (draft)
  ///  * archive, delete
  ///  
  /// Basically short sentence statements that needs short reaction statements with buttons.
  /// Each message bar will have 'positive' and 'negative' set of buttons to track the user responses and also to provide quick action short cuts.
  /// 
  /// Not each of the 3 button (01 positive, 02 negative) need to be shown, depending on the state
  /// But a flyout option can becreated within each message bar object as long as the keep the buttin count the same
  /// so the whole bar will remain consistent in height and appearence.
  /// 
  /// The bottom 20 pixels of the windows is handling the colour and visuals, then the control is assigned another 20 pixel strip above that.
  /// </summary>
  public abstract class MessageBarItemModel : BaseViewModel
    {
    #region Constructor and Destructor 
    /// <summary>
    /// Only stores the host. The host puts the item in CurrentBarItem itself; this constructor does
    /// not register it.
    /// </summary>
    public MessageBarItemModel( IMessageBarHost messageBarHost)
      {
      _messageBarHost = messageBarHost;
      }

    protected override void DisposeObject ( )
      {
      // The host reference is released on disposal, so MessageBar returns null afterwards.
      _messageBarHost = null;
      base.DisposeObject ( );
      }

    #endregion Constructor and Destructor

    #region The MessageBandModel Parameters

    private IMessageBarHost _messageBarHost;

    /// <summary>
    /// The host that owns this item, or null once the item is disposed.
    /// </summary>
    public IMessageBarHost MessageBar => _messageBarHost;

    #endregion
    }
  }
