/*
 * The editor view model for CSV configuration settings. It keeps the four delimiters as strings
 * made by DelimeterSet.EncodeChar, so they can be edited and chosen from dropdown lists. It turns
 * them back into characters with DecodeChar when writing to a ConfigurationCSV. SetFrom reads
 * every setting, while AfterLoad refreshes only the delimiters. CopyTo and ToConfiguration write
 * settings back. Differences reports whether an edit affects loading, saving or both. The
 * overridden methods, except AfterLoad, call the base class before handling the CSV-specific
 * fields.
 */
using Core = WelmeLio.Core;

namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Model
{
    public class ConfigEditorCSVModel : ConfigEditorBaseModel, Interface.IDelimeterDescriptor
    {
        #region Class Members

        private string _strFieldOpen;
        private string _strFieldClose;
        private string _strFieldSeparate;
        private string _strEscapeCharacter;
        private WelmeLio.Core.Text.Extensions.LineBreak.Format _cellSeperator;
        private int _linesToSkip;
        private bool _alwaysSurround;

        private readonly Core.Text.Common.ListEntryCollection<string> _listDelimetersOpen;
        private readonly Core.Text.Common.ListEntryCollection<string> _listDelimetersClose;
        private readonly Core.Text.Common.ListEntryCollection<string> _listDelimetersSeperate;
        private readonly Core.Text.Common.ListEntryCollection<string> _listDelimetersEscape;

        #endregion Class Members

        #region Initialisation

        public ConfigEditorCSVModel()
        {
            // A new editor starts from the standard CSV delimiter set until SetFrom supplies real
            // values.
            Core.TextTable.Shared.DelimeterSet delimeters = Core.TextTable.Shared.DelimeterSet.CreateCSV();
            _strFieldOpen = delimeters.FieldOpenString;
            _strFieldClose = delimeters.FieldCloseString;
            _strFieldSeparate = delimeters.FieldSeparateString;
            _strEscapeCharacter = delimeters.EscapeCharacterString;
            // Defaults: the enum's default line-break format, no lines skipped, and fields not
            // forced into surround delimiters.
            _cellSeperator = default(WelmeLio.Core.Text.Extensions.LineBreak.Format);
            _linesToSkip = 0;
            _alwaysSurround = false;

            // Each dropdown list gets its choices from the matching DropDownLists helper.
            _listDelimetersOpen = new Core.Text.Common.ListEntryCollection<string>(Helper.DropDownLists.GetDelimetersOpen);
            _listDelimetersClose = new Core.Text.Common.ListEntryCollection<string>(Helper.DropDownLists.GetDelimetersClose);
            _listDelimetersSeperate = new Core.Text.Common.ListEntryCollection<string>(Helper.DropDownLists.GetDelimetersSeperate);
            _listDelimetersEscape = new Core.Text.Common.ListEntryCollection<string>(Helper.DropDownLists.GetDelimetersEscape);
        }

        #endregion Initialisation

        #region Interface IConfigEditorModel

        public override void SetFrom(Engine.ExchangeEdit.Interface.IConfiguration configuration)
        {
            // A configuration that is not a ConfigurationCSV yields null here. The base class
            // still receives that null, and the CSV fields below are left unchanged.
            Engine.ExchangeEdit.Configuration.ConfigurationCSV configCSV = configuration as Engine.ExchangeEdit.Configuration.ConfigurationCSV;
            base.SetFrom(configCSV);
            if (configCSV != null)
            {
                // The stored characters are converted to their editable string form.
                FieldOpen = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldOpen);
                FieldClose = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldClose);
                FieldSeparate = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldSeparate);
                EscapeCharacter = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.EscapeCharacter);
                CellSeperator = configCSV.CellSeperator;
                LinesToSkip = configCSV.LinesToSkip;
                AlwaysSurround = configCSV.AlwaysSurround;
            }
        }

        public override void AfterLoad(Engine.ExchangeEdit.Interface.IConfiguration configurationLoaded)
        {
            // Only the delimiters are refreshed from a loaded configuration. CellSeperator,
            // LinesToSkip and AlwaysSurround keep their current editor values, and the base class
            // is not called.
            Engine.ExchangeEdit.Configuration.ConfigurationCSV configCSV = configurationLoaded as Engine.ExchangeEdit.Configuration.ConfigurationCSV;
            if (configCSV != null)
            {
                FieldOpen = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldOpen);
                FieldClose = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldClose);
                FieldSeparate = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldSeparate);
                EscapeCharacter = Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.EscapeCharacter);
            }
        }

        #endregion Interface IConfigEditorModel

        #region Interface IDelimeterDescriptor

        /// <summary>
        /// Copies from another descriptor, including FirstRowHeader, but not CellSeperator or
        /// LinesToSkip. A null descriptor is ignored.
        /// </summary>
        public void SetFrom(Interface.IDelimeterDescriptor delimeterDescriptor)
        {
            if (delimeterDescriptor == null)
            {
                return;
            }
            FieldOpen = delimeterDescriptor.FieldOpen;
            FieldClose = delimeterDescriptor.FieldClose;
            FieldSeparate = delimeterDescriptor.FieldSeparate;
            EscapeCharacter = delimeterDescriptor.EscapeCharacter;
            AlwaysSurround = delimeterDescriptor.AlwaysSurround;
            FirstRowHeader = delimeterDescriptor.FirstRowHeader;
        }

        public override Engine.ExchangeEdit.Interface.IConfiguration CopyTo(Engine.ExchangeEdit.Interface.IConfiguration configuration, bool reset)
        {
            Engine.ExchangeEdit.Configuration.ConfigurationCSV configCSV = configuration as Engine.ExchangeEdit.Configuration.ConfigurationCSV;
            // Unlike SetFrom, the base class receives the uncast configuration together with the
            // reset flag.
            base.CopyTo(configuration, reset);
            if (configCSV != null)
            {
                // DecodeChar reverses EncodeChar, so the edited strings go back into the
                // configuration as characters.
                configCSV.Delimeters.FieldOpen = Core.TextTable.Shared.DelimeterSet.DecodeChar(FieldOpen);
                configCSV.Delimeters.FieldClose = Core.TextTable.Shared.DelimeterSet.DecodeChar(FieldClose);
                configCSV.Delimeters.FieldSeparate = Core.TextTable.Shared.DelimeterSet.DecodeChar(FieldSeparate);
                configCSV.Delimeters.EscapeCharacter = Core.TextTable.Shared.DelimeterSet.DecodeChar(EscapeCharacter);
                configCSV.CellSeperator = CellSeperator;
                configCSV.LinesToSkip = LinesToSkip;
                configCSV.AlwaysSurround = AlwaysSurround;
            }
            // Returns the instance passed in, so ToConfiguration can return the filled-in new
            // object directly.
            return configuration;
        }

        /// <summary>
        /// Builds a fresh ConfigurationCSV and fills it with reset set to true.
        /// </summary>
        public override Engine.ExchangeEdit.Interface.IConfiguration ToConfiguration() => CopyTo(new Engine.ExchangeEdit.Configuration.ConfigurationCSV(), true);

        /// <summary>
        /// The flags are first set by the base class. Below they are only ever raised to true, so a
        /// difference found by the base is never cleared.
        /// </summary>
        public override void Differences(Engine.ExchangeEdit.Interface.IConfiguration configuration, out bool loadChange, out bool saveChange)
        {
            Engine.ExchangeEdit.Configuration.ConfigurationCSV configCSV = configuration as Engine.ExchangeEdit.Configuration.ConfigurationCSV;
            base.Differences(configuration, out loadChange, out saveChange);
            if (configCSV != null)
            {
                // Compares the editor strings with the encoded form of the stored characters.
                // Example: changing FieldSeparate from "," to ";" flags both loading and saving.
                if ((FieldOpen != Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldOpen)) ||
                    (FieldClose != Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldClose)) ||
                    (FieldSeparate != Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.FieldSeparate)) ||
                    (EscapeCharacter != Core.TextTable.Shared.DelimeterSet.EncodeChar(configCSV.Delimeters.EscapeCharacter)))
                {
                    loadChange = true;
                    saveChange = true;
                }
                // The line-break format and AlwaysSurround only affect how data is written, so
                // they flag saving alone.
                if (CellSeperator != configCSV.CellSeperator)
                {
                    saveChange = true;
                }
                // Example: LinesToSkip going from 0 to 1 flags only loadChange.
                if (LinesToSkip != configCSV.LinesToSkip)
                {
                    loadChange = true;
                }
                if (AlwaysSurround != configCSV.AlwaysSurround)
                {
                    saveChange = true;
                }
            }
        }

        #endregion Interface IDelimeterDescriptor

        #region Properties

        public string FieldOpen
        {
            get => _strFieldOpen;
            // Every setting property stores its value through SetAndNotify.
            set => SetAndNotify(ref _strFieldOpen, value);
        }

        public string FieldClose
        {
            get => _strFieldClose;
            set => SetAndNotify(ref _strFieldClose, value);
        }

        public string FieldSeparate
        {
            get => _strFieldSeparate;
            set => SetAndNotify(ref _strFieldSeparate, value);
        }

        public string EscapeCharacter
        {
            get => _strEscapeCharacter;
            set => SetAndNotify(ref _strEscapeCharacter, value);
        }

        public WelmeLio.Core.Text.Extensions.LineBreak.Format CellSeperator
        {
            get => _cellSeperator;
            set => SetAndNotify(ref _cellSeperator, value);
        }

        public int LinesToSkip
        {
            get => _linesToSkip;
            set => SetAndNotify(ref _linesToSkip, value);
        }

        public bool AlwaysSurround
        {
            get => _alwaysSurround;
            set => SetAndNotify(ref _alwaysSurround, value);
        }

        /// <summary>
        /// The four dropdown sources are created once in the constructor and exposed read-only.
        /// </summary>
        public Core.Text.Common.ListEntryCollection<string> DelimetersOpen => _listDelimetersOpen;

        public Core.Text.Common.ListEntryCollection<string> DelimetersClose => _listDelimetersClose;

        public Core.Text.Common.ListEntryCollection<string> DelimetersSeparate => _listDelimetersSeperate;

        public Core.Text.Common.ListEntryCollection<string> DelimetersEscape => _listDelimetersEscape;

        #endregion Properties
    }
}
