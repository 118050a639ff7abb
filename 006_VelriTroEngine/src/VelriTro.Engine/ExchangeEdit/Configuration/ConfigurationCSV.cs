/*
 * Extends the shared settings with CSV options: the delimiter set, the cell line-break format,
 * whether every cell is quoted, and how many leading lines to skip. The copy constructor and
 * SetFrom give the copy its own DelimeterSet instance, so edits to a clone's delimiters do not
 * reach the source. Clone goes through the private copy constructor, which runs the base copy
 * constructor first.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Shared;

using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Configuration
{
    public class ConfigurationCSV : BaseConfiguration
    {
        private DelimeterSet _delimeterSet;
        private LineBreak.Format _cellSeperator;
        private bool _alwaysSurround;
        private int _linesToSkip;

        public ConfigurationCSV()
            : base()
        {
            _delimeterSet = null;
            _cellSeperator = LineBreak.Format.Native;
            _alwaysSurround = false;
            _linesToSkip = 0;
        }

        private ConfigurationCSV(ConfigurationCSV configCopy)
            : base(configCopy)
        {
            _delimeterSet = new DelimeterSet(configCopy._delimeterSet);
            _cellSeperator = configCopy._cellSeperator;
            _alwaysSurround = configCopy._alwaysSurround;
            _linesToSkip = configCopy._linesToSkip;
        }

        /// <summary>
        /// The delimiter set is created lazily from DelimeterSet.CreateCSV on first read, so
        /// assigning null makes the next read return a fresh default set.
        /// </summary>
        public DelimeterSet Delimeters
        {
            get
            {
                if (_delimeterSet == null)
                    _delimeterSet = DelimeterSet.CreateCSV();
                return _delimeterSet;
            }
            set
            {
                _delimeterSet = value;
            }
        }
        public LineBreak.Format CellSeperator
        {
            get { return _cellSeperator; }
            set { _cellSeperator = value; }
        }

        public bool AlwaysSurround
        {
            get { return _alwaysSurround; }
            set { _alwaysSurround = value ; }
        }

        public int LinesToSkip
        {
            get { return _linesToSkip; }
            set { _linesToSkip = value; }
        }

        /// <summary>
        /// Base fields are copied for any BaseConfiguration source, but the CSV fields only when
        /// the source is itself a ConfigurationCSV. A plain BaseConfiguration therefore leaves the
        /// delimiters, skip count and surround flag unchanged.
        /// </summary>
        public override void SetFrom(IConfiguration configuration)
        {
            ConfigurationCSV configurationCSV = configuration as ConfigurationCSV;
            base.SetFrom(configuration);

            if (configurationCSV != null)
            {
                _delimeterSet = new DelimeterSet(configurationCSV._delimeterSet);
                _cellSeperator = configurationCSV._cellSeperator;
                _alwaysSurround = configurationCSV._alwaysSurround;
                _linesToSkip = configurationCSV._linesToSkip;
            }
        }

        public override object Clone()
        {
            return new ConfigurationCSV(this);
        }
    }

}
