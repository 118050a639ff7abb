using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace VelriTro.WPFGUI.WindowView.Import.Component
{
    /// <summary>
    /// List of strings whose include item is bound to string
    /// </summary>
    public class FileSelectCollection : BoundItemCollectionCheck<string, ItemCheck<string>>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileSelectCollection ( )
            : base ( ( string model ) => new ItemCheck<string> ( model ) )
        {

        }
    }
}
