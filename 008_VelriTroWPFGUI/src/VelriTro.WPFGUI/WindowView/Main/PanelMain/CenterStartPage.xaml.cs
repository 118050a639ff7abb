/*
 * Code-behind for a start page panel: the constructor registers a lazily created and still empty
 * CommandBindingCollection on the control, a mouse press moves keyboard focus into the control,
 * and ViewModel casts DataContext to CenterStartPageModel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.Text;
using WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized;
using WelmeLio.Core.WPFGUI.Visuals;
using VelriTro.WPFGUI.Commands;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Helper;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Interaction logic for CenterStartPage.xaml
    /// </summary>
    public partial class CenterStartPage : UserControl
    {
        // view/application commands via xaml commang binding
        private CommandBindingCollection _routedCommandBindings = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public CenterStartPage()
        {
            InitializeComponent();
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        public CenterStartPageModel ViewModel
        {
            // A direct cast: null DataContext gives null, a DataContext of another type throws
            // InvalidCastException.
            get { return (CenterStartPageModel)DataContext; }
        }

        /// <summary>
        /// Get view application commands via xaml commang binding
        /// </summary>
        /// <returns></returns>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    // Created empty on first access and reused afterwards; entries added to it
                    // after the constructor are not in the control's CommandBindings, since
                    // AddRange copied it when it was empty.
                    _routedCommandBindings = new CommandBindingCollection();
                }
                return _routedCommandBindings;
            }
        }

        /// <summary>
        /// On a mouse down take the focus
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Focusing before base handling lets keyboard-triggered routed commands start from
            // inside this control.
            Focus();
            base.OnMouseDown(e);
        }
    }
}
