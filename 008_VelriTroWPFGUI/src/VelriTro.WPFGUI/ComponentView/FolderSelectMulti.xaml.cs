/*
 * Code-behind that loads the control's XAML and exposes DataContext cast to
 * FolderSelectMultiModel, yielding null when no DataContext is set.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.ComponentView {
    public partial class FolderSelectMulti : UserControl {

        #region Constructor.
        public FolderSelectMulti() {
            InitializeComponent();
        }
        #endregion

        #region View Binding Properties.
        public FolderSelectMultiModel ViewModel {
            get { return (FolderSelectMultiModel)this.DataContext; }
        }
        #endregion

    }
}
