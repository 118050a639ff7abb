/*
 * Code-behind for the folder-selection dialog window, which hands its decisions to the
 * WindowFolderSelectModel set as DataContext. The Close routed command carries a string parameter.
 * The window uses it both to ask the view model whether closing is allowed and to set the dialog
 * result. The window position is read from the view model's settings on Loaded and written back on
 * Closed. After that the handlers are detached and the view model's parameters cleared.
 */
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Visuals.Interop;


namespace VelriTro.WPFGUI.WindowView.FolderSelect
{
    /// <summary>
    /// Interaction logic for WindowFolderSelect.xaml
    /// </summary>
    public partial class WindowFolderSelect
    {
        private CommandBindingCollection _routedCommandBindings;

        #region Constructor

        public WindowFolderSelect()
        {
            InitializeComponent();

            Loaded += WindowMain_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }
            // Done here because the window's native source exists by this point, which the interop
            // helper relies on.
            IconHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }
        #endregion


        #region Properties
        /// <summary>
        /// Reference to this window's ViewModel
        /// </summary>
        public WindowFolderSelectModel ViewModel => (WindowFolderSelectModel)this.DataContext;


        /// <summary>
        /// Key bindings for this window
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // Built once on first access; the constructor adds these bindings to the window so
                // Close commands reach ActionClose and CanClose.
                return _routedCommandBindings ?? (_routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
                    });

            }
        }

        #endregion 


        #region EventActions

        void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // A Save parameter copies the choice into the caller's FolderSelectParams and yields
            // true; any other or missing parameter yields false.
            DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
            Close();
        }
        void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 900, 700);
        }

        void WindowView_Closing(object sender, CancelEventArgs e)
        {
        }

        void WindowView_Closed(object sender, System.EventArgs e)
        {
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);
            Loaded -= WindowMain_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;

            // Cleanup
            ViewModel.Parameters = null;
        }
        #endregion
    }
}
