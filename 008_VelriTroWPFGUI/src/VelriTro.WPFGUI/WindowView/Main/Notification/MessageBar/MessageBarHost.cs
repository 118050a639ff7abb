using System.Windows.Controls;
using System.Windows.Input;

using VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar;

namespace VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar 
  {
  /// <summary>
  /// This is the hard wired host of the 'Message Bar' subsystem where each window has its designated space to display
  /// 'light weight' messages, which the user is supposed to respond to within 
  /// about 2 - 10 seconds, just like the 'WindowsPhone 8' style
  /// 
  /// It is 'hostingg' one of the 'MessageBarItemModel' instances at any given time in its 'CurrentBarItem' property
  /// So the default state has ''CurrentBarItem = null' which means it is currently 'not' showing or hosting any message bar items.
  /// 
  /// The message bar host itself itself 'is visible' all the time, and its Visibility state does 'not 'change.
  /// 
  /// When a message needs to be displayed, the ViewModel of this instance needs to be assigned an 'CurrentBarItem'
  /// </summary>
  public partial class MessageBarHost : UserControl
    {
    public MessageBarHost()
      {
      InitializeComponent();
      // ViewCommandBindings is created here on first access, and its entries are copied into the
      // control's CommandBindings.
      CommandBindings.AddRange(ViewCommandBindings);
      }

    #region Model and Command Bindings

    /// <summary>
    /// Null while DataContext is unset or holds an object that is not a MessageBarHostModel.
    /// </summary>
    public MessageBarHostModel ViewModel => DataContext as MessageBarHostModel;

    CommandBindingCollection _commandBindings;

    /// <summary>
    /// Created on first access, and the same instance is returned on every later access.
    /// </summary>
    public CommandBindingCollection ViewCommandBindings => _commandBindings ?? ( _commandBindings = new CommandBindingCollection ( ) );

    #endregion
    }
  }
