/*
 * Code-behind for a themed import-text window. A Close command binding lets the view model decide
 * the DialogResult from the command parameter before the window closes. When the DataContext
 * changes, the window restores its position from the view model's settings, and when it closes it
 * saves the position back to the same "Position" path. Two grid views take their colour scheme
 * from the application visual service when that service is the VelriTro type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;
using VelriTro.WPFGUI.Services;

namespace VelriTro.WPFGUI.WindowView.ImportText
{
  public partial class WindowImportText : ThemeWindow
  {
    #region Data

    private CommandBindingCollection _routedCommandBindings;

    #endregion

    #region Constructors

    public WindowImportText()
    {
      InitializeComponent();

      Loaded += Window_Loaded;
      Closing += Window_Closing;
      Closed += Window_Closed;

      DataContextChanged += Window_DataContextChanged;

      // Bindings are added in the constructor, so Close commands routed to this window reach
      // ActionClose and CanClose.
      CommandBindings.AddRange(RoutedCommandBindings);

      VelriTroAppVisualService service = ZoneApplication.Current.Services.Locate<WelmeLio.ApplicationCore.WPF.Interfaces.IAppVisualService>() as VelriTroAppVisualService;
      if (service != null)
      {
        gridView.ColorScheme = service.Scheme;
        gridView2.ColorScheme = service.Scheme;
      }
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      if (Owner != null)
      {
        // The icon is copied from the owner before the base call.
        Icon = Owner.Icon;
      }

      IconHelper.HideMaximizeBox(this);

      base.OnSourceInitialized(e);
    }

    #endregion

    #region Properties

    public WindowImportTextModel ViewModel
    {
      get
      {
        return (WindowImportTextModel)DataContext;
      }
    }
    public CommandBindingCollection RoutedCommandBindings
    {
      get
      {
        if (_routedCommandBindings == null)
        {
          _routedCommandBindings = new CommandBindingCollection()
          {
            new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
          };
        }

        return _routedCommandBindings;
      }
    }

    #endregion

    #region Handlers

    private void ActionClose(object sender, ExecutedRoutedEventArgs e)
    {
      // The view model's result for the parameter becomes the DialogResult, and then the window
      // closes.
      DialogResult = ViewModel.CompleteOperation(e.Parameter as string);

      Close();
    }
    private void CanClose(object sender, CanExecuteRoutedEventArgs e)
    {
      // If there is no view model, CanExecute keeps its default of false, so Close stays disabled.
      if (ViewModel == null)
      {
        return;
      }

      e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }
    private void Window_Closed(object sender, EventArgs e)
    {
      // Saves the position under the same "Position" path that Window_DataContextChanged reads.
      new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

      Loaded -= Window_Loaded;
      Closing -= Window_Closing;
      Closed -= Window_Closed;

      DataContextChanged -= Window_DataContextChanged;

      // The view model's Parameters are cleared once the window is gone.
      ViewModel.Parameters = null;
    }

    private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Runs on every DataContext change, with 900 and 700 passed along with the stored settings.
      new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 900, 700);
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Ctrl+Up and Ctrl+Down are marked handled in the tunnelling preview stage, so they never
      // reach the focused control; all other keys pass through.
      if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        switch (e.Key)
        {
          case Key.Up:
            {
              e.Handled = true;
            }
            return;

          case Key.Down:
            {
              e.Handled = true;
            }
            return;
        }
      }
    }

    #endregion
  }
}
