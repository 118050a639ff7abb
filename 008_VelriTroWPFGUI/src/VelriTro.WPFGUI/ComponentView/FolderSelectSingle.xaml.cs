/*
 * Code-behind that loads the control's XAML and exposes DataContext cast to
 * FolderSelectSingleModel, yielding null when no DataContext is set.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.ComponentView {
    public partial class FolderSelectSingle : UserControl {

        #region Constructor.
        public FolderSelectSingle() {
            InitializeComponent();
        }
        #endregion

        #region View Binding Properties.
        public FolderSelectSingleModel ViewModel {
            get { return (FolderSelectSingleModel)this.DataContext; }
        }
        #endregion

    }
}
