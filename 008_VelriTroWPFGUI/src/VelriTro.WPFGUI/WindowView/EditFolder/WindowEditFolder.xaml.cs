/*
 * Code-behind for the edit-folder dialog. It binds the Close command to the view model, so the
 * command parameter decides whether the folder is saved and what DialogResult the dialog returns.
 * On load it restores the window position from the view model's settings, and on close it writes
 * the position back. The view model's confirmation prompt can cancel a close.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder;

using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

public partial class WindowEditFolder : ThemeWindow
{
    private CommandBindingCollection _routedCommandBindings;

    public WindowEditFolder()
    {
        InitializeComponent();

        this.Loaded += WindowMain_Loaded;
        this.Closing += WindowView_Closing;
        this.Closed += WindowView_Closed;

        // The bindings are built on first read of RoutedCommandBindings and added once here, so
        // Close commands raised inside the window reach ActionClose and CanClose.
        this.CommandBindings.AddRange(RoutedCommandBindings);
    }

    #region Relay Commands

    protected override void OnSourceInitialized(EventArgs e)
    {
        if (this.Owner != null)
        {
            this.Icon = this.Owner.Icon;
        }

        // Runs in OnSourceInitialized because the window handle exists by then. The icon is copied
        // from the owner only when there is one.
        IconHelper.HideMinimizeAndMaximizeBoxes(this);

        base.OnSourceInitialized(e);
    }

    #endregion

    /// <summary>
    /// A direct cast, so a DataContext of another type throws here, while a missing DataContext
    /// gives null.
    /// </summary>
    public WindowEditFolderModel ViewModel => (WindowEditFolderModel)this.DataContext;

    public CommandBindingCollection RoutedCommandBindings
    {
        get
        {
            if (_routedCommandBindings == null)
            {
                _routedCommandBindings = new CommandBindingCollection()
                {
                    new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
                };
            }

            return _routedCommandBindings;
        }
    }

    private void ActionClose(object sender, ExecutedRoutedEventArgs e)
    {
        // Setting DialogResult requires the window to have been opened with ShowDialog. "Save"
        // saves and gives true, while any other parameter gives false without saving.
        this.DialogResult = this.ViewModel.CompleteOperation(e.Parameter as string);

        // Close still raises Closing, so ConfirmClose can prompt even after this path.
        this.Close();
    }

    private void CanClose(object sender, CanExecuteRoutedEventArgs e)
    {
        // With no view model yet, CanExecute stays at its default of false.
        if (this.ViewModel == null)
        {
            return;
        }

        e.CanExecute = this.ViewModel.CanCompleteOperation(e.Parameter as string);
    }

    #region Window events

    private void WindowMain_Loaded(object sender, RoutedEventArgs e)
    {
        // Position is kept under a "Position" child of the view model's settings, and Closed later
        // saves it to that same path.
        WindowPosition windowSettings = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));
        windowSettings.SettingsToWindow(this, 900, 700);
    }

    private void WindowView_Closing(object sender, CancelEventArgs e)
    {
        // Returning false from ConfirmClose cancels the close and keeps the dialog open.
        e.Cancel = !this.ViewModel.ConfirmClose();
    }

    private void WindowView_Closed(object sender, EventArgs e)
    {
        WindowPosition windowSettings = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));
        windowSettings.WindowToSettings(this);

        //Clear up handlers
        this.Loaded -= WindowMain_Loaded;
        this.Closing -= WindowView_Closing;
        this.Closed -= WindowView_Closed;
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Ctrl+Up and Ctrl+Down are marked handled here, so they never reach controls inside the
        // window.
        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            if (e.Key == Key.Up)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
    }

    #endregion
}
