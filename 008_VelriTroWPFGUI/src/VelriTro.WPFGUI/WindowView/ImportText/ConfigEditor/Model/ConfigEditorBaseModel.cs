/*
 * Holds the line-break, header-row and culture settings used by text-import configuration editors
 * as bindable properties, each raising change notifications through SetAndNotify. SetFrom reads a
 * BaseConfiguration into these properties, CopyTo writes them back, and ToConfiguration builds a
 * new BaseConfiguration from them. All three ignore any other configuration type. Differences
 * compares the properties with a configuration to tell whether the change needs a reload, or only
 * a save. The virtual members let derived editors add their own settings to the same round trip.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using VelriTro.Engine.ExchangeEdit.Configuration;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Interface;
using VelriTro.WPFGUI.WindowView.ImportText.Helper;

namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Model
{
    public class ConfigEditorBaseModel : NotificationObject, IConfigEditor
    {
        private LineBreak.Format _lineSeperator;
        private bool _bHasHeader;
        private bool _appendExtraLine;
        private string? _cultureCode;

        private readonly ListEntryCollection<LineBreak.Format> _listLineSeperators;

        public ConfigEditorBaseModel()
        {
            // Defaults are CRLF line breaks, a header row expected, no extra line and no culture
            // code.
            _lineSeperator   = LineBreak.Format.CarriageReturnLinefeed;
            _bHasHeader      = true;
            _appendExtraLine = false;
            _cultureCode     = null;
            // The line-separator choices are built once per editor from the DropDownLists iterator
            // and exposed through LineSeperators.
            _listLineSeperators = new ListEntryCollection<LineBreak.Format>(
                                  DropDownLists.GetLineSeperators);
        }

        public virtual void Initialise(IConfigOwner owner)
        {
        }

        public virtual void SetFrom(IConfiguration configuration)
        {
            // Only BaseConfiguration or a subclass is read; the values go through the properties,
            // so bound controls are notified of each change.
            if (configuration is BaseConfiguration tC)
            {
                LineSeperator = tC.LineSeperator;
                FirstRowHeader = tC.HasHeader;
                CultureCode    = tC.CultureCode;
            }
        }

        public virtual void AfterLoad(IConfiguration configurationLoaded)
        {
        }

        public virtual IConfiguration CopyTo(IConfiguration configuration, bool reset)
        {
            // Any other configuration type is returned without being modified.
            if (configuration is BaseConfiguration tC)
            {
                tC.LineSeperator = LineSeperator;
                tC.HasHeader     = FirstRowHeader;
                tC.CultureCode   = CultureCode;
            }

            // Returns the same object that was passed in, which lets ToConfiguration return the
            // filled instance directly.
            return configuration;
        }

        public virtual IConfiguration ToConfiguration()
        {
            return CopyTo(new BaseConfiguration(), true);
        }

        /// <summary>
        /// Example: if only CultureCode differs, loadChange stays false and saveChange becomes
        /// true; if FirstRowHeader differs, both flags become true.
        /// </summary>
        public virtual void Differences(IConfiguration configuration, out bool loadChange, out bool saveChange)
        {
            loadChange = false;
            saveChange = false;
            // A configuration that is not a BaseConfiguration reports no changes, because both
            // flags were cleared first.
            if (configuration is BaseConfiguration tC)
            {
                if (LineSeperator != tC.LineSeperator)
                {
                    saveChange = true;
                }

                if (FirstRowHeader != tC.HasHeader)
                {
                    loadChange = true;
                    saveChange = true;
                }

                if (CultureCode != tC.CultureCode)
                {
                    saveChange = true;
                }
            }
        }

        public LineBreak.Format LineSeperator
        {
            get => _lineSeperator;
            set
            {
                SetAndNotify(ref _lineSeperator,
                             value);
            }
        }
        public bool FirstRowHeader
        {
            get => _bHasHeader;
            set
            {
                SetAndNotify(ref _bHasHeader,
                             value);
            }
        }

        public bool AppendExtraLine
        {
            get => _appendExtraLine;
            set
            {
                SetAndNotify(ref _appendExtraLine,
                             value);
            }
        }

        public string? CultureCode
        {
            get => _cultureCode;
            set
            {
                SetAndNotify(ref _cultureCode,
                             value);
            }
        }

        /// <summary>
        /// Item source for the line-separator drop-down, in the order the helper yields them.
        /// </summary>
        public ListEntryCollection<LineBreak.Format> LineSeperators => _listLineSeperators;
    }
}
