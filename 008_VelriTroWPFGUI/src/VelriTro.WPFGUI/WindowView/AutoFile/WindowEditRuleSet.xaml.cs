/*
 * Code-behind for the rule-set editing dialog, driven by the view model in DataContext. That model
 * decides whether Close may run and what DialogResult it sets, and it may veto closing. It also
 * holds the view settings, from which the window position is restored on load and saved on close.
 * Scratch pad selection is copied to the view model, and Ctrl+Up or Ctrl+Down run its move
 * command. Event handlers are unhooked once the window has closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;

namespace VelriTro.WPFGUI.WindowView.AutoFile;

public partial class WindowEditRuleSet : ThemeWindow
{
    /// <summary>
    /// Built lazily by RoutedCommandBindings and added to CommandBindings in the constructor.
    /// </summary>
    private CommandBindingCollection _routedCommandBindings;

    public WindowEditRuleSet()
    {
        InitializeComponent();

        Loaded += WindowMain_Loaded;
        Closing += WindowView_Closing;
        Closed += WindowView_Closed;

        CommandBindings.AddRange(RoutedCommandBindings);
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        // An owned dialog takes its owner's icon.
        if (Owner != null)
        {
            Icon = Owner.Icon;
        }

        // Done here because the window handle exists by the time OnSourceInitialized runs.
        IconHelper.HideMinimizeAndMaximizeBoxes(this);
        base.OnSourceInitialized(e);
    }

    public WindowEditRuleSetModel ViewModel => (WindowEditRuleSetModel)DataContext;

    public CommandBindingCollection RoutedCommandBindings
    {
        get
        {
            if (_routedCommandBindings == null)
            {
                _routedCommandBindings = new CommandBindingCollection
                {
                    new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
                };
            }

            return _routedCommandBindings;
        }
    }

    private void ActionClose(object sender, ExecutedRoutedEventArgs e)
    {
        // The command parameter, read as a string, tells the view model how to finish, and its
        // result becomes DialogResult. Close still raises Closing, so ConfirmClose can keep the
        // window open.
        DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
        Close();
    }

    private void CanClose(object sender, CanExecuteRoutedEventArgs e)
    {
        // With no view model, CanExecute stays false and Close is disabled.
        if (ViewModel == null)
        {
            return;
        }

        e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
    }

    private void WindowMain_Loaded(object sender, RoutedEventArgs e)
    {
        // Restores the position from the Position path of the view settings, the same path written
        // back in WindowView_Closed.
        var windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
        windowPosition.SettingsToWindow(this, 900, 700);
    }

    private void WindowView_Closing(object sender, CancelEventArgs e)
    {
        // When ConfirmClose returns false, the window stays open.
        e.Cancel = !ViewModel.ConfirmClose();
    }

    private void WindowView_Closed(object sender, EventArgs e)
    {
        var windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
        windowPosition.WindowToSettings(this);

        // Unhooks the handlers wired in the constructor.
        Loaded -= WindowMain_Loaded;
        Closing -= WindowView_Closing;
        Closed -= WindowView_Closed;
    }

    /// <summary>The text selected in the scratch pad seeds the match of a rule added.</summary>
    private void ScratchPad_SelectionChanged(object sender, RoutedEventArgs e)
    {
        var textBox = (System.Windows.Controls.TextBox)sender;
        // Before a view model is present, the selection is not recorded.
        if (ViewModel == null)
        {
            return;
        }

        ViewModel.ScratchSelStart = textBox.SelectionStart;
        ViewModel.ScratchSelLength = textBox.SelectionLength;
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only the Control bit is tested, so Ctrl+Shift+Up also counts; keys without Control pass
        // through untouched.
        if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
        {
            return;
        }

        switch (e.Key)
        {
            case Key.Up:
                ViewModel.CommandMove.Execute("up");
                // Marking the key handled stops it from reaching the focused control.
                e.Handled = true;
                break;
            case Key.Down:
                ViewModel.CommandMove.Execute("down");
                e.Handled = true;
                break;
        }
    }
}
