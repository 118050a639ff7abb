/*
 * Routes the standard Cut, Copy and Paste commands raised inside this panel to the matching
 * commands on the bound view model's LinkSource object. The constructor adds a lazily built
 * binding collection to the control's CommandBindings, so each routed command gets an execute
 * handler and a can-execute handler that pass e.Parameter on to the view-model command. When
 * DataContext is not a LinkSourceViewModel, LinkSource is null or the command is missing, the
 * handlers do nothing. A mouse press anywhere on the panel gives it focus, so later keyboard
 * commands start from here.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using VelriTro.WPFGUI.Messages;

#endregion

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain;

/// <summary>
///     Interaction logic for LinkSourcePanel.xaml
/// </summary>
public partial class LinkSourcePanel : UserControl, IViewModelContainer
{
    /// <summary>
    /// Cache for RoutedCommandBindings, filled on first read and reused afterwards.
    /// </summary>
    private CommandBindingCollection _routedCommandBindings;

    public LinkSourcePanel()
    {
        InitializeComponent();

        // Reading RoutedCommandBindings here builds the cached bindings and registers them on this
        // control, so Cut, Copy and Paste raised from focused elements inside the panel reach the
        // handlers below.
        CommandBindings.AddRange(RoutedCommandBindings);
    }

    /// <summary>
    /// The 'as' cast yields null when DataContext is unset or of another type, which the handlers'
    /// null-conditional checks rely on.
    /// </summary>
    public LinkSourceViewModel ViewModel => DataContext as LinkSourceViewModel;

    /// <summary>
    /// The same object as ViewModel, exposed through its BaseViewModel type.
    /// </summary>
    public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModel;

    /// <summary>
    /// The ??= means every read after the first returns the same collection instance.
    /// </summary>
    public CommandBindingCollection RoutedCommandBindings =>
        _routedCommandBindings ??= new CommandBindingCollection
        {
            new CommandBinding(
                ApplicationCommands.Cut,
                ActionCut,
                CanCut
            ),

            new CommandBinding(
                ApplicationCommands.Copy,
                ActionCopy,
                CanCopy
            ),

            new CommandBinding(
                ApplicationCommands.Paste,
                ActionPaste,
                CanPaste
            )
        };

    private void ActionCut(object sender, ExecutedRoutedEventArgs e)
    {
        // Any missing link in the chain (view model, LinkSource or the command) turns the cut into
        // a no-op.
        if (ViewModel?.LinkSource?.CommandCut == null) return;
        ViewModel.LinkSource.CommandCut.Execute(e.Parameter);
    }

    private void CanCut(object sender, CanExecuteRoutedEventArgs e)
    {
        // Returning early leaves e.CanExecute at its default of false.
        if (ViewModel?.LinkSource?.CommandCut == null) return;
        e.CanExecute = ViewModel.LinkSource.CommandCut.CanExecute(e.Parameter);
    }

    private void ActionCopy(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel?.LinkSource?.CommandCopy == null) return;
        ViewModel.LinkSource.CommandCopy.Execute(e.Parameter);
    }

    private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel?.LinkSource?.CommandCopy == null) return;
        e.CanExecute = ViewModel.LinkSource.CommandCopy.CanExecute(e.Parameter);
    }

    private void ActionPaste(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel?.LinkSource?.CommandPaste == null) return;
        ViewModel.LinkSource.CommandPaste.Execute(e.Parameter);
    }

    private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel?.LinkSource?.CommandPaste == null) return;
        e.CanExecute = ViewModel.LinkSource.CommandPaste.CanExecute(e.Parameter);
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        // Focus is taken before the base handling so that keyboard-routed commands start from this
        // panel after a click.
        Focus();
        base.OnMouseDown(e);
    }
}
