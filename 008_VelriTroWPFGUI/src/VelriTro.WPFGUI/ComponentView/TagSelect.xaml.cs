/*
 * Code-behind for the tag picker: loads its XAML and exposes DataContext cast to TagSelectModel,
 * or null when unset.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.ComponentView {
    public partial class TagSelect : UserControl {

        #region Constructor.
        public TagSelect() {
            InitializeComponent();
        }
        #endregion

        #region View Binding Properties.
        public TagSelectModel ViewModel {
            get { return (TagSelectModel)this.DataContext; }
        }
        #endregion

    }
}
