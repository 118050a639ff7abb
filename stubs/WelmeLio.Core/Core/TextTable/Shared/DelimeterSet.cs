// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.TextTable.Shared
{
    /// <summary>
    /// The characters that shape delimited text: a cell may be surrounded by FieldOpen/FieldClose, cells are
    /// separated by FieldSeparate, and EscapeCharacter marks a FieldClose inside a surrounded cell (the usual CSV
    /// convention is EscapeCharacter equal to FieldClose: a doubled quote). '\0' means "none".
    /// </summary>
    public class DelimeterSet
    {
        public DelimeterSet()
        {
            FieldOpen = '"';
            FieldClose = '"';
            FieldSeparate = ',';
            EscapeCharacter = '"';
        }

        /// <summary>A copy; a null source gives the CSV set.</summary>
        public DelimeterSet(DelimeterSet delimeterCopy)
            : this()
        {
            if (delimeterCopy != null)
            {
                FieldOpen = delimeterCopy.FieldOpen;
                FieldClose = delimeterCopy.FieldClose;
                FieldSeparate = delimeterCopy.FieldSeparate;
                EscapeCharacter = delimeterCopy.EscapeCharacter;
            }
        }

        public char FieldOpen { get; set; }

        public char FieldClose { get; set; }

        public char FieldSeparate { get; set; }

        public char EscapeCharacter { get; set; }

        public string FieldOpenString => FieldOpen == '\0' ? string.Empty : FieldOpen.ToString();

        public string FieldCloseString => FieldClose == '\0' ? string.Empty : FieldClose.ToString();

        public string FieldSeparateString => FieldSeparate == '\0' ? string.Empty : FieldSeparate.ToString();

        public string EscapeCharacterString => EscapeCharacter == '\0' ? string.Empty : EscapeCharacter.ToString();

        /// <summary>A delimiter as the settings show it: "" for none, "Tab", "Spc" for a space, else the character.</summary>
        public static string EncodeChar(char chValue)
        {
            switch (chValue)
            {
                case '\0':
                    return string.Empty;
                case '\t':
                    return "Tab";
                case ' ':
                    return "Spc";
                default:
                    return chValue.ToString();
            }
        }

        /// <summary>The delimiter of a text written by EncodeChar (its first character otherwise; '\0' for none).</summary>
        public static char DecodeChar(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return '\0';
            }

            if (string.Equals(strValue, "Tab", System.StringComparison.OrdinalIgnoreCase))
            {
                return '\t';
            }

            return string.Equals(strValue, "Spc", System.StringComparison.OrdinalIgnoreCase) ? ' ' : strValue[0];
        }

        /// <summary>Comma separated, cells surrounded by double quotes, a quote inside written twice.</summary>
        public static DelimeterSet CreateCSV()
        {
            return new DelimeterSet();
        }
    }
}
