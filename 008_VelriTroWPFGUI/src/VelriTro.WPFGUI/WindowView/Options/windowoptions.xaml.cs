/*
 * Dialog window for the options, with its DataContext expected to be the options window model. A
 * Close command passes its string parameter to the model, which saves on "Save" and supplies the
 * dialog result. The Closing handler asks the model to confirm and can cancel the close. The
 * window position is restored on load and stored on close under the model's view settings, and
 * Ctrl+Up and Ctrl+Down are swallowed.
 */
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace VelriTro.WPFGUI.WindowView.Options
{
    /// <summary>
    /// Interaction logic for WindowOptions.xaml
    /// </summary>
    public partial class WindowOptions : WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle.ThemeWindow
    {
        private CommandBindingCollection _routedCommandBindings;

        public WindowOptions()
        {
            InitializeComponent();

            Loaded += WindowMain_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;

            // Reading the property builds the Close binding on first access, so it is registered
            // with the window here.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The owner's icon is copied only when an owner is set.
            if (Owner != null)
                Icon = Owner.Icon;

            IconHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        public WindowOptionsModel ViewModel
        {
            get { return (WindowOptionsModel)DataContext; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
                    };
                }
                return _routedCommandBindings;
            }
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Example: with parameter "Save", pending changes are stored first. Close then runs
            // the Closing handler, which finds no pending changes and does not prompt.
            DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without a model, CanExecute keeps its default of false, so Close stays disabled.
            if (ViewModel == null)
                return;

            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            WindowPosition settings = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
            settings.SettingsToWindow(this, 900, 700);
        }

        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !ViewModel.ConfirmClose();
            // True only if some change was saved during the session, because discarded changes
            // have already been cleared by ConfirmClose; a missing model or missing parameters
            // give false through the lifted comparison.
            DialogResult = ViewModel?.Parameters?.TotalChangeCount > 0;
        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            WindowPosition settings = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
            // The position is stored before the handlers are detached, while ViewModel is still
            // reachable through DataContext.
            settings.WindowToSettings(this);

            Loaded -= WindowMain_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marks Ctrl+Up and Ctrl+Down handled in the preview phase, so child controls never
            // receive them.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        e.Handled = true;
                        return;
                    case Key.Down:
                        e.Handled = true;
                        return;
                }
            }
        }
    }
}
