namespace VelriTro.Engine.Exchange.Export.Helper
{
    /// <summary>
    /// Represents the export options.
    /// </summary>
    public class ExportOptions
    {
        /// <summary>
        /// All flags start false here; DefaultOptions supplies the usual preset instead.
        /// </summary>
        private bool _includeFolders;
        private bool _includeTags;
        private bool _bIncludeNotes;
        private bool _bIncludeNotesSecret;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportOptions"/> class.
        /// </summary>
        public ExportOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportOptions" /> class.
        /// </summary>
        /// <param name="optionsCopy">The options copy.</param>
        public ExportOptions(ExportOptions optionsCopy)
        {
            // Every field is copied by hand, so a new flag must be added here too or Clone will
            // drop it.
            _includeFolders = optionsCopy._includeFolders;
            _includeTags = optionsCopy._includeTags;
            _bIncludeNotes = optionsCopy._bIncludeNotes;
            _bIncludeNotesSecret = optionsCopy._bIncludeNotesSecret;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to include folderss
        /// </summary>
        /// <value>
        ///   <c>true</c> if folders are to be exported; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeFolders
        {
            get { return _includeFolders; }
            set { _includeFolders = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether tags are to be exported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if export tags; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeTags
        {
            get { return _includeTags; }
            set { _includeTags = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether notes are to be exported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if export notes; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeNotes
        {
            get { return _bIncludeNotes; }
            set { _bIncludeNotes = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether secret notes are to be exported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if export secret notes; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeNotesSecret
        {
            get { return _bIncludeNotesSecret; }
            set { _bIncludeNotesSecret = value; }
        }
        
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Copy of object.</returns>
        public ExportOptions Clone()
        {
            // The copy is independent, so changing flags on the clone leaves this instance as it
            // was.
            return new ExportOptions(this);
        }

        /// <summary>
        /// Defaults the options.
        /// </summary>
        /// <returns>Default options.</returns>
        public static ExportOptions DefaultOptions()
        {
            // Preset: tags and notes on, folders and secret notes off. Secret notes are exported
            // only when a caller turns them on explicitly.
            var options = new ExportOptions
            {
                IncludeFolders = false,
                IncludeTags = true,
                IncludeNotes = true,
                IncludeNotesSecret = false
            };
            return options;
        }
    }
}
