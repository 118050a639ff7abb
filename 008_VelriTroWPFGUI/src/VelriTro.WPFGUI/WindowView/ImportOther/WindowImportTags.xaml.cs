/*
 * A modal dialog that lets the user import tags, wired to a WindowImportTagsModel through its
 * DataContext. The Close command carries a string parameter. CanClose asks the view model's
 * CanCompleteOperation whether that parameter is allowed. ActionClose passes the parameter to
 * CompleteOperation, stores the returned value as DialogResult, and closes the window. If the
 * window closes without a true DialogResult, the Closing handler calls ResetResult. The Closed
 * handler then detaches both window handlers.
 */
using VelriTro.Engine.Shared;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using System.Windows;
using System.Windows.Input;

namespace VelriTro.WPFGUI.WindowView.ImportOther
{
    public partial class WindowImportTags : WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle.ThemeWindow
    {
        #region Class Members

        /// <summary>
        /// Backing field for RoutedCommandBindings; it is built on first read and reused after
        /// that.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        #endregion Class Members

        #region Initialisation

        public WindowImportTags()
        {
            InitializeComponent();
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            // Reading the property creates the collection here, so the window owns exactly one
            // Close binding from construction onward.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // A dialog opened without an owner keeps its own icon.
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }
            IconHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        #endregion Initialisation

        #region Properties

        public WindowImportTagsModel ViewModel => (WindowImportTagsModel)DataContext;

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                _routedCommandBindings ??= new CommandBindingCollection()
                {
                    new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
                };

                return _routedCommandBindings;
            }
        }

        #endregion Properties

        #region Command Bindings

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            // CompleteOperation returns true only for the "import" parameter and false for any
            // other, so DialogResult is false for any other parameter.
            DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        #endregion Command Bindings

        #region Window Events

        private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing through the title bar, or with a parameter other than "import", leaves
            // DialogResult not true, so the view model is told to drop its result.
            if (DialogResult != true)
            {
                ViewModel.ResetResult();
            }
        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            // Both handlers are detached once the window has closed, so it holds no subscriptions
            // to its own events.
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }

        #endregion Window Events
    }
}
