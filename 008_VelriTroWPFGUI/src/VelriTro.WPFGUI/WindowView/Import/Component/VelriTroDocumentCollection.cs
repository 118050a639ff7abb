using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using System.ComponentModel;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.WPFGUI.WindowView.Import.Component
{
    /// <summary>
    /// List of VelriTro documents whose item is bound to a VelriTroDocument
    /// </summary>
    public class VelriTroDocumentCollection : BoundItemCollectionSelect<VelriTroDocument, ItemSelect<VelriTroDocument>>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VelriTroDocumentCollection ( )
            : base ( ( VelriTroDocument model ) => new ItemSelect<VelriTroDocument>( model ) )
        {

        }
    }
}
