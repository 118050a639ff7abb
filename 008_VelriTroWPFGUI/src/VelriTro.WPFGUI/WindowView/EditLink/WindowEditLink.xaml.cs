/*
 * Code-behind for the link-edit dialog, whose DataContext must be a WindowEditLinkModel. The Close
 * routed command goes through the view model: CanCompleteOperation decides whether it is enabled,
 * and CompleteOperation supplies the DialogResult. Closing is cancelled when ConfirmClose returns
 * false. The window position is restored on load and stored on close under the view settings'
 * "Position" path, and the event handlers are detached once the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;

namespace VelriTro.WPFGUI.WindowView.EditLink;

public partial class WindowEditLink : ThemeWindow
{
   private CommandBindingCollection _routedCommandBindings;


   public WindowEditLink() {
      InitializeComponent();
      Loaded += WindowMain_Loaded;
      Closing += WindowView_Closing;
      Closed += WindowView_Closed;

      // Registers the Close binding at construction, so ApplicationCommands.Close works from any
      // element in the window.
      CommandBindings.AddRange(RoutedCommandBindings);
   }

   protected override void OnSourceInitialized(EventArgs e) {
      // Takes the owner's icon when there is an owner.
      if (Owner != null)
         Icon = Owner.Icon;

      IconHelper.HideMinimizeAndMaximizeBoxes(this);

      base.OnSourceInitialized(e);
   }


   public WindowEditLinkModel ViewModel => (WindowEditLinkModel)DataContext;

   public CommandBindingCollection RoutedCommandBindings {
      get {
         _routedCommandBindings ??= new CommandBindingCollection {
            new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
         };

         return _routedCommandBindings;
      }
   }

   private void ActionClose(object sender, ExecutedRoutedEventArgs e) {
      // Setting DialogResult starts the close, which still passes through the Closing handler and
      // so through ConfirmClose.
      DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
      Close();
   }

   private void CanClose(object sender, CanExecuteRoutedEventArgs e) {
      // Without a view model, CanExecute keeps its default of false.
      if (ViewModel == null)
         return;

      e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
   }


   #region :  View Stuff  :

   private void WindowMain_Loaded(object sender, RoutedEventArgs e) {
      WindowPosition _editorPosition = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));

      // Applies the stored position to the window, with 900 and 700 passed as the method's extra
      // arguments.
      _editorPosition.SettingsToWindow(this, 900, 700);
   }

   private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      e.Cancel = !ViewModel.ConfirmClose();
   }

   private void WindowView_Closed(object sender, EventArgs e) {
      WindowPosition _editorPosition = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));

      _editorPosition.WindowToSettings(this);

      // Detaches the handlers attached in the constructor once the window has closed.
      Loaded -= WindowMain_Loaded;
      Closing -= WindowView_Closing;
      Closed -= WindowView_Closed;
   }

   private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
      // Ctrl+Up and Ctrl+Down are marked handled so they go no further; the return and the break
      // both end the method.
      if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
         switch (e.Key) {
            case Key.Up:
               e.Handled = true;
               return;

            case Key.Down:
               e.Handled = true;
               break;
         }
      }
   }
   #endregion
}
