// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface
{
    /// <summary>What a processor sees of the parser feeding it.</summary>
    public interface IHTMLParser
    {
        /// <summary>The elements open at this point, outermost first; an element is on it during its own open and close calls.</summary>
        HTMLTagStack TagStack { get; }
    }

    /// <summary>Receives the markup of a document in document order.</summary>
    public interface IHTMLProcessor
    {
        void OnBegin(IHTMLParser htmlParser);

        void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);

        void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);

        void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnEnd(IHTMLParser htmlParser);
    }

    /// <summary>The open elements, index 0 the outermost (html), Count - 1 the innermost.</summary>
    public class HTMLTagStack : IReadOnlyList<HTMLElementOpen>
    {
        private readonly List<HTMLElementOpen> _listOpen = new List<HTMLElementOpen>();

        public int Count => _listOpen.Count;

        public HTMLElementOpen this[int iIndex] => _listOpen[iIndex];

        /// <summary>The innermost open element, or null.</summary>
        public HTMLElementOpen Current => _listOpen.Count == 0 ? null : _listOpen[_listOpen.Count - 1];

        public bool Contains(TagID tagID) => IndexOf(tagID) >= 0;

        /// <summary>The index of the innermost open element of that kind, or -1.</summary>
        public int IndexOf(TagID tagID)
        {
            for (int ii = _listOpen.Count - 1; ii >= 0; ii--)
            {
                if (_listOpen[ii].NameID == tagID) return ii;
            }
            return -1;
        }

        /// <summary>The index of the innermost open element named so (any case), or -1.</summary>
        public int IndexOf(string strName)
        {
            for (int ii = _listOpen.Count - 1; ii >= 0; ii--)
            {
                if (string.Equals(_listOpen[ii].Name, strName, StringComparison.OrdinalIgnoreCase)) return ii;
            }
            return -1;
        }

        /// <summary>The index of the innermost open element at or below iFromIndex that matches, or -1.</summary>
        public int IndexOf(int iFromIndex, Func<HTMLElementOpen, bool> funcMatch)
        {
            for (int ii = Math.Min(iFromIndex, _listOpen.Count - 1); ii >= 0; ii--)
            {
                if (funcMatch(_listOpen[ii])) return ii;
            }
            return -1;
        }

        public void Push(HTMLElementOpen elementOpen) => _listOpen.Add(elementOpen);

        public HTMLElementOpen Pop()
        {
            if (_listOpen.Count == 0) return null;
            HTMLElementOpen elementOpen = _listOpen[_listOpen.Count - 1];
            _listOpen.RemoveAt(_listOpen.Count - 1);
            return elementOpen;
        }

        /// <summary>Removes the element at iIndex and everything inside it.</summary>
        public void PopTo(int iIndex)
        {
            if (iIndex < 0 || iIndex >= _listOpen.Count) return;
            _listOpen.RemoveRange(iIndex, _listOpen.Count - iIndex);
        }

        public void Clear() => _listOpen.Clear();

        public IEnumerator<HTMLElementOpen> GetEnumerator() => _listOpen.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
