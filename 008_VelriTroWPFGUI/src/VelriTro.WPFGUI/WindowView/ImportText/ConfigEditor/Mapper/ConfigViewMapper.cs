/*
 * A static registry that maps configuration types to editor view-model types. The static
 * constructor registers ConfigurationCSV against ConfigEditorCSVModel once. CreateEditorViewModel
 * hands a rule to that mapper to build the matching view model.
 */
using WelmeLio.Core.Collections;

namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Mapper
{
    public static class ConfigViewMapper
    {
        #region Class Members

        private static readonly TypeToConstructorMappper s_objectMapEditor;

        #endregion Class Members

        #region Initialisation

        static ConfigViewMapper()
        {
            s_objectMapEditor = new TypeToConstructorMappper();
            s_objectMapEditor.Register<Engine.ExchangeEdit.Configuration.ConfigurationCSV, Model.ConfigEditorCSVModel>();
        }

        #endregion Initialisation

        #region Static Interface

        /// <summary>
        /// The type arguments select the registration. Only the ConfigurationCSV pairing is
        /// registered here.
        /// </summary>
        public static TViewModel CreateEditorViewModel<TRule, TViewModel>(TRule tRule) => s_objectMapEditor.Create<TRule, TViewModel>(tRule);

        #endregion Static Interface
    }
}
