/*
 * Code-behind for the new-version message bar view. It loads the XAML content, exposes its
 * DataContext typed as MessageBarItem_NewVersionModel, and adds a lazily created command binding
 * collection to the control's own bindings.
 */
using System.Windows.Controls;
using System.Windows.Input;

using VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar;
using VelriTro.WPFGUI.WindowView.Main.Notification.MessageBarItems;

namespace VelriTro.WPFGUI.WindowView.Main.Notification.MessageBarItems 
  {
  public partial class MessageBarItem_NewVersion : UserControl
    {
    public MessageBarItem_NewVersion()
      {
      InitializeComponent();
      CommandBindings.AddRange(ViewCommandBindings);
      }

    #region Model and Command Bindings

    /// <summary>
    /// Null when the DataContext is unset or of another type, because the cast uses as.
    /// </summary>
    public MessageBarItem_NewVersionModel ViewModel => DataContext as MessageBarItem_NewVersionModel;

    CommandBindingCollection _commandBindings;

    public CommandBindingCollection ViewCommandBindings => _commandBindings ?? ( _commandBindings = new CommandBindingCollection ( ) );

    #endregion
    }
  }
