/*
 * Supplies the fixed choices shown in the text-import drop-downs, each as a ListEntry that pairs a
 * display label with the value that is kept. Each method is an iterator, so every enumeration
 * creates fresh entries in the listed order. The opening and closing delimiter lists line up by
 * position, so the n-th opening character pairs with the n-th closing one: quote with quote, "("
 * with ")", "[" with "]" and "{" with "}".
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;

namespace VelriTro.WPFGUI.WindowView.ImportText.Helper
{
    public static class DropDownLists
    {
        public static IEnumerable<ListEntry<string>> GetDelimetersOpen()
        {
            // Each string list starts with a None entry.
            yield return new ListEntry<string>("None", "");
            yield return new ListEntry<string>("Quote (\"-\")", "\"");
            yield return new ListEntry<string>("Single Quote ('-')", "'");
            yield return new ListEntry<string>("Bracket ((-))", "(");
            yield return new ListEntry<string>("Square Bracket ([-])", "[");
            yield return new ListEntry<string>("Curly Bracket ({-})", "{");
        }

        /// <summary>
        /// Labels repeat those of the opening list, so the same label selects the matching closing
        /// character.
        /// </summary>
        public static IEnumerable<ListEntry<string>> GetDelimetersClose()
        {
            yield return new ListEntry<string>("None", "");
            yield return new ListEntry<string>("Quote (\"-\")", "\"");
            yield return new ListEntry<string>("Single Quote ('-')", "'");
            yield return new ListEntry<string>("Bracket ((-))", ")");
            yield return new ListEntry<string>("Square Bracket ([-])", "]");
            yield return new ListEntry<string>("Curly Bracket ({-})", "}");
        }


        public static IEnumerable<ListEntry<string>> GetDelimetersSeperate()
        {
            yield return new ListEntry<string>("None", "");
            // Tab and space are stored as the names Tab and Spc rather than as the characters
            // themselves.
            yield return new ListEntry<string>("Tab", "Tab");
            yield return new ListEntry<string>("Space", "Spc");
            yield return new ListEntry<string>("Comma (,)", ",");
            yield return new ListEntry<string>("Semicolon (;)", ";");
            yield return new ListEntry<string>("Colon (:)", ":");
            yield return new ListEntry<string>("Pipe (|)", "|");
        }

        public static IEnumerable<ListEntry<string>> GetDelimetersEscape()
        {
            yield return new ListEntry<string>("None", "");
            // After C# escape processing, both the label and the value contain a single backslash.
            yield return new ListEntry<string>("Back Slash (\\)", "\\");
            yield return new ListEntry<string>("Forward Slash (/)", "/");
            yield return new ListEntry<string>("Caret (^)", "^");
            yield return new ListEntry<string>("Tilde (~)", "~");
        }

        /// <summary>
        /// The first choice, CRLF, is the same as the default line separator in
        /// ConfigEditorBaseModel.
        /// </summary>
        public static IEnumerable<ListEntry<LineBreak.Format>> GetLineSeperators()
        {
            yield return new ListEntry<LineBreak.Format>("Carriage Return/New Line",
                                                         LineBreak.Format.CarriageReturnLinefeed);
            yield return new ListEntry<LineBreak.Format>("New Line", LineBreak.Format.Linefeed);
            yield return new ListEntry<LineBreak.Format>("Carriage Return", LineBreak.Format.CarriageReturn);
        }
    }
}
