/*
 * Code-behind for a filter panel user control that exposes its DataContext as the filter view
 * model and pulls keyboard focus to itself or to a text box when it is clicked or shown. Command
 * bindings come from a lazily created collection, which the constructor copies into the control's
 * CommandBindings; that collection is created with no entries.
 */
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.MVVM.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelriTro.Storage.Contract;
using VelriTro.WPFGUI.Commands;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    public partial class LinkSourcePanelFilter : UserControl, IViewModelContainer
    {
        #region Fields

        private CommandBindingCollection _routedCommandBindings;

        #endregion Fields

        #region Constructors

        public LinkSourcePanelFilter()
        {
            InitializeComponent();

            CommandBindings.AddRange(RoutedCommandBindings);
        }

        #endregion Constructors

        #region Properties

        public LinkSourceViewModelFilter ViewModel
        {
            get
            {
                // A direct cast, so a DataContext of another type throws and a null DataContext
                // gives null. LocalViewModel uses as instead and gives null in both cases.
                return (LinkSourceViewModelFilter)DataContext;
            }
        }

        #endregion Properties

        #region IViewModelContainer Members

        public BaseViewModel LocalViewModel
        {
            get { return DataContext as LinkSourceViewModelFilter; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection{};
                }

                return _routedCommandBindings;
            }
        }

        #endregion IViewModelContainer Members

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();

            base.OnMouseDown(e);
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if(tb == null)
            {
                return;
            }
            // This runs on every visibility change, when the box hides as well as when it shows.
            // Selecting all the text lets typing replace the existing text at once.
            tb.Focus();
            tb.SelectAll();
        }
    }

}
