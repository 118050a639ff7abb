// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
    /// <summary>
    /// Cleans markup on its way to the next processor: drops event handlers, style, class, id and data- attributes;
    /// with RemoveComments drops comments; with RemoveEmpty drops elements that end up with no text or media in them.
    /// </summary>
    public class FilterCleaner : IHTMLProcessor
    {
        private static readonly HashSet<TagID> _setMedia = new HashSet<TagID>
        {
            TagID.Img, TagID.Picture, TagID.Video, TagID.Audio, TagID.HR, TagID.Table, TagID.Canvas, TagID.Svg, TagID.Object, TagID.Embed, TagID.IFrame
        };

        private readonly IHTMLProcessor _htmlProcessor;
        private readonly List<PendingOpen> _listOpen = new List<PendingOpen>();

        public FilterCleaner(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor ?? throw new ArgumentNullException(nameof(htmlProcessor));
        }

        public bool RemoveEmpty { get; set; }

        public bool RemoveComments { get; set; }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _listOpen.Clear();
            _htmlProcessor.OnBegin(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            HTMLElementOpen elementClean = Clean(elementOpen);
            bool bContainer = !bSingle && !elementOpen.IsVoid;

            if (!RemoveEmpty)
            {
                _htmlProcessor.OnOpenTag(htmlParser, elementClean, bSingle);
                return;
            }

            if (bContainer && !_setMedia.Contains(elementOpen.NameID))
            {
                _listOpen.Add(new PendingOpen(elementOpen, elementClean));
                return;
            }

            if (_setMedia.Contains(elementOpen.NameID))
            {
                Flush(htmlParser);
                _htmlProcessor.OnOpenTag(htmlParser, elementClean, bSingle);
                if (bContainer) _listOpen.Add(new PendingOpen(elementOpen, elementClean) { Forwarded = true });
                return;
            }

            // a lone br, wbr or input only counts inside content already written
            if (_listOpen.All(pending => pending.Forwarded)) _htmlProcessor.OnOpenTag(htmlParser, elementClean, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (RemoveEmpty)
            {
                if (string.IsNullOrWhiteSpace(elementText.Content.Replace("&nbsp;", " ").Replace("&#160;", " ")))
                {
                    if (!_listOpen.All(pending => pending.Forwarded)) return;
                }
                else
                {
                    Flush(htmlParser);
                }
            }
            _htmlProcessor.OnTextBlock(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (!RemoveEmpty)
            {
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
                return;
            }

            int iIndex = _listOpen.FindLastIndex(pending => elementClose.OpenTag != null
                ? ReferenceEquals(pending.Source, elementClose.OpenTag)
                : string.Equals(pending.Source.Name, elementClose.Name, StringComparison.OrdinalIgnoreCase));
            if (iIndex < 0) return;

            PendingOpen pendingClosed = _listOpen[iIndex];
            _listOpen.RemoveRange(iIndex, _listOpen.Count - iIndex);
            if (pendingClosed.Forwarded) _htmlProcessor.OnCloseTag(htmlParser, pendingClosed.Clean.CreateClose());
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _htmlProcessor.OnDirective(htmlParser, elementText);
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (RemoveComments) return;
            if (RemoveEmpty) Flush(htmlParser);
            _htmlProcessor.OnComment(htmlParser, elementText);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            for (int ii = _listOpen.Count - 1; ii >= 0; ii--)
            {
                if (_listOpen[ii].Forwarded) _htmlProcessor.OnCloseTag(htmlParser, _listOpen[ii].Clean.CreateClose());
            }
            _listOpen.Clear();
            _htmlProcessor.OnEnd(htmlParser);
        }

        private void Flush(IHTMLParser htmlParser)
        {
            foreach (PendingOpen pending in _listOpen)
            {
                if (pending.Forwarded) continue;
                _htmlProcessor.OnOpenTag(htmlParser, pending.Clean, false);
                pending.Forwarded = true;
            }
        }

        private static HTMLElementOpen Clean(HTMLElementOpen elementOpen)
        {
            if (!elementOpen.HasParameters) return elementOpen;

            HTMLElementOpen elementClean = elementOpen.Clone();
            foreach (string strName in elementOpen.ParsedParameters.Names.ToList())
            {
                string strLower = strName.ToLowerInvariant();
                if (strLower.StartsWith("on") || strLower.StartsWith("data-") || strLower == "style" || strLower == "class" || strLower == "id")
                {
                    elementClean.ParsedParameters.Remove(strName);
                }
            }
            return elementClean;
        }

        private sealed class PendingOpen
        {
            public PendingOpen(HTMLElementOpen elementSource, HTMLElementOpen elementClean)
            {
                Source = elementSource;
                Clean = elementClean;
            }

            public HTMLElementOpen Source { get; }

            public HTMLElementOpen Clean { get; }

            public bool Forwarded { get; set; }
        }
    }
}
