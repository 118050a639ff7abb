/*
 * Code-behind for the group edit dialog, which hands its decisions to the WindowEditGroupModel
 * taken from DataContext. The Close command carries a string parameter; the model decides whether
 * it can run, and running it asks the model to complete that operation, uses the result as the
 * dialog result and closes the window. Window position is restored from the model's view settings
 * on load and written back once the window has closed, after which the event handlers are
 * detached. Closing can be vetoed by the model's ConfirmClose.
 */
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;
using VelriTro.WPFGUI.WindowView.EditGroup.Params;
using WelmeLio.Core.WPFGUI.Visuals;

namespace VelriTro.WPFGUI.WindowView.EditGroup
{
    /// <summary>
    /// Interaction logic for WindowEditGroup.xaml
    /// </summary>
    public partial class WindowEditGroup : ThemeWindow
    {
        /// <summary>
        /// Created on first access of RoutedCommandBindings and reused afterwards.
        /// </summary>
        CommandBindingCollection _routedCommandBindings = null;

        public WindowEditGroup()
        {
            InitializeComponent();

            // Hook into loaded event - to load window position
            this.Loaded += WindowMain_Loaded;

            // Hook into closing event - to allow exit confirmation and save window position
            this.Closing += WindowView_Closing;
            this.Closed += WindowView_Closed;

            // Setup any form keyboard bindings
            this.CommandBindings.AddRange(this.RoutedCommandBindings);
        }

        /// <summary>
        /// Runs once the native window handle exists. It borrows the owner's icon when an owner is
        /// set and hides the minimize and maximize boxes.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if (this.Owner != null)
            {
                this.Icon = this.Owner.Icon;
            }
            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Throws InvalidCastException if DataContext holds another type, and returns null while
        /// DataContext is null.
        /// </summary>
        public WindowEditGroupModel ViewModel => (WindowEditGroupModel)this.DataContext;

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

        //  Action - Close via close command
        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // CompleteOperation returns true only for "Save", after saving, and false for any
            // other parameter. Only a save therefore ends the dialog with a positive result.
            this.DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
            this.Close();
        }

        // CanAction - Close  command
        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // While no view model is bound, CanExecute keeps its default of false, so the command
            // stays disabled.
            if (ViewModel != null)
            {
                e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
            }
        }
        #region Window Events

        //  Event - We load move to position of Window when last opened
        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads from the same "Position" settings path that WindowView_Closed writes to.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 900, 700);
        }

        //  Event - The main window is closing - give a chance for escape and save window position
        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
            // Should close ?
            if (this.ViewModel.ConfirmClose()) e.Cancel = false;
            else e.Cancel = true;
        }

        //  Event - The main window is closed cleanup
        private void WindowView_Closed(object sender, EventArgs e)
        {
            // Position is saved first, then the three handlers added in the constructor are
            // detached.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);
            this.Loaded -= WindowMain_Loaded;
            this.Closing -= WindowView_Closing;
            this.Closed -= WindowView_Closed;
        }

        #endregion

        #region Keyboard Events

        /// <summary>
        /// Marks Ctrl+Up and Ctrl+Down as handled so they go no further. The mask test matches
        /// while Ctrl is held, with or without other modifiers; arrows pressed without Ctrl pass
        /// through.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        e.Handled = true;
                        break;
                    case Key.Down:
                        e.Handled = true;
                        break;
                }
            }
        }

        #endregion
    }
}
