/*
 * Code-behind for a user control whose ViewModel property casts the DataContext to
 * ListLinksAnchorModel, so any other DataContext type makes the getter throw.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Import.Component
{
  public partial class ListLinksAnchor : UserControl
  {
    #region Constructors

    public ListLinksAnchor()
    {
      InitializeComponent();
    }

    #endregion

    #region Properties

    public ListLinksAnchorModel ViewModel
    {
      get
      {
        return (ListLinksAnchorModel)this.DataContext;
      }
    }

    #endregion
  }
}
