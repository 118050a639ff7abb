// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Visuals.HTMLStyle
{
    /// <summary>CSS for generated HTML in the colours of an HTMLStyleColors: "{Name}" in a style block stands for the colour of that name.</summary>
    public class ThemedStyle
    {
        private readonly HTMLStyleColors _styleColors;
        private readonly Dictionary<string, string> _dictValues;

        public ThemedStyle(HTMLStyleColors styleColors)
        {
            _styleColors = styleColors ?? new HTMLStyleColors();
            _dictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { nameof(HTMLStyleColors.PageBack), ColorText.ToCss(_styleColors.PageBack) },
                { nameof(HTMLStyleColors.PageFore), ColorText.ToCss(_styleColors.PageFore) },
                { nameof(HTMLStyleColors.LinkFore), ColorText.ToCss(_styleColors.LinkFore) },
                { nameof(HTMLStyleColors.BlockBack), ColorText.ToCss(_styleColors.BlockBack) },
                { nameof(HTMLStyleColors.BlockFore), ColorText.ToCss(_styleColors.BlockFore) },
                { nameof(HTMLStyleColors.BlockBorder), ColorText.ToCss(_styleColors.BlockBorder) },
                { nameof(HTMLStyleColors.FontFamily), _styleColors.FontFamily ?? string.Empty },
            };
        }

        public HTMLStyleColors StyleColors => _styleColors;

        /// <summary>Style sheet of a whole page (body, links, headings, images).</summary>
        public string GetBasicStyle()
        {
            return ProcessBlock(
                "body { background: {PageBack}; color: {PageFore}; font-family: {FontFamily}; margin: 8px; }\n" +
                "a { color: {LinkFore}; }\n" +
                "h1, h2, h3, h4, h5, h6 { color: {PageFore}; }\n" +
                "img { max-width: 100%; height: auto; }\n" +
                "pre, code { background: {BlockBack}; color: {BlockFore}; }\n" +
                "blockquote { border-left: 3px solid {BlockBorder}; margin-left: 0; padding-left: 8px; }\n");
        }

        /// <summary>Replaces each "{Name}" with its value; unknown names are left as they are.</summary>
        public string ProcessBlock(string strBlock)
        {
            if (string.IsNullOrEmpty(strBlock))
            {
                return string.Empty;
            }

            StringBuilder sbResult = new StringBuilder(strBlock.Length + 32);
            int iPosition = 0;
            while (iPosition < strBlock.Length)
            {
                int iOpen = strBlock.IndexOf('{', iPosition);
                int iClose = iOpen < 0 ? -1 : strBlock.IndexOf('}', iOpen + 1);
                if (iOpen < 0 || iClose < 0)
                {
                    sbResult.Append(strBlock, iPosition, strBlock.Length - iPosition);
                    break;
                }

                string strName = strBlock.Substring(iOpen + 1, iClose - iOpen - 1);
                string strValue;
                if (strName.Length > 0 && strName.IndexOfAny(new[] { ' ', ';', ':', '{', '\n' }) < 0 && _dictValues.TryGetValue(strName, out strValue))
                {
                    sbResult.Append(strBlock, iPosition, iOpen - iPosition);
                    sbResult.Append(strValue);
                    iPosition = iClose + 1;
                }
                else
                {
                    sbResult.Append(strBlock, iPosition, iOpen + 1 - iPosition);
                    iPosition = iOpen + 1;
                }
            }

            return sbResult.ToString();
        }
    }
}
