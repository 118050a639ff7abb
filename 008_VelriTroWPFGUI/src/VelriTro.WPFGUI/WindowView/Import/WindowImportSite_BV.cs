/*
 * Code-behind for the site import dialog. The constructor wires the load and close events and adds
 * a Close command whose availability and result come from the view model. The window's placement
 * is restored from the view model's settings on load and stored again on close. After closing, the
 * handlers are unhooked and the view model's Parameters is set to null. Ctrl+Up and Ctrl+Down are
 * blocked.
 */
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using System.Windows;
using System.Windows.Input;

namespace VelriTro.WPFGUI.WindowView.Import
{
    /// <summary>
    /// Interaction logic for WindowImportSite.xaml
    /// </summary>
    public partial class WindowImportSite
    {
        /// <summary>
        /// Cached command bindings, created the first time RoutedCommandBindings is read.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings = default;

        public WindowImportSite ( )
        {
            InitializeComponent ( );
            Loaded += WindowMain_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed; ;
            // Attaches the Close binding to the window, so ApplicationCommands.Close from any
            // child is handled by ActionClose and CanClose.
            CommandBindings.AddRange ( RoutedCommandBindings );
        }

        protected override void OnSourceInitialized ( System.EventArgs e )
        {
            // Takes the owner's icon when an owner exists, then strips the minimise and maximise
            // boxes after the handle is created.
            if ( Owner != null )
                Icon = Owner.Icon;

            IconHelper.HideMinimizeAndMaximizeBoxes ( this );
            base.OnSourceInitialized ( e );
        }

        /// <summary>
        /// A direct cast: DataContext null gives null, and a DataContext of another type throws
        /// InvalidCastException.
        /// </summary>
        public WindowImportSiteModel ViewModel => ( WindowImportSiteModel ) DataContext;

        public CommandBindingCollection RoutedCommandBindings => _routedCommandBindings ?? (_routedCommandBindings =
          [
                    new CommandBinding ( ApplicationCommands.Close, ActionClose, CanClose )
          ]
         );

        void ActionClose ( object sender, ExecutedRoutedEventArgs e )
        {
            // The command parameter is passed as a string, or as null if it is not one. Setting
            // DialogResult on a modal window already closes it in WPF, so the Close call
            // afterwards returns early.
            DialogResult = ViewModel.CompleteOperation ( e.Parameter as string );
            Close ( );
        }

        void CanClose ( object sender, CanExecuteRoutedEventArgs e )
        {
            // With no view model present, CanExecute remains at its default of false, which
            // disables Close.
            if ( ViewModel == null )
                return;

            e.CanExecute = ViewModel.CanCompleteOperation ( e.Parameter as string );
        }

        void WindowMain_Loaded ( object sender, RoutedEventArgs e )
        {
            // Restores the placement from the "Position" settings path. 900 and 700 go unchanged
            // to SettingsToWindow.
            new WindowPosition ( ViewModel.ViewSettings.AddPath ( "Position" ) ).SettingsToWindow ( this, 900, 700 );
        }

        void WindowView_Closing ( object sender, System.ComponentModel.CancelEventArgs e )
        {
        }

        void WindowView_Closed ( object sender, System.EventArgs e )
        {
            // Saves the placement under the same "Position" path that Loaded reads, then removes
            // the three event handlers.
            new WindowPosition ( ViewModel.ViewSettings.AddPath ( "Position" ) ).WindowToSettings ( this );

            Loaded -= WindowMain_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;

            // Clears Parameters so the view model stops holding this dialog's data after the
            // window has closed.
            ViewModel.Parameters = null;
        }

        private void Window_PreviewKeyDown ( object sender , System.Windows.Input.KeyEventArgs e )
        {
            // Consumes Ctrl+Up and Ctrl+Down during the preview pass, so no control inside the
            // window acts on them. Every other key passes through.
            if ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control )
            {
                switch ( e.Key )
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
    }
}
