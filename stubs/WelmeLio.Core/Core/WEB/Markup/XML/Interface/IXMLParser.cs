// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Interface
{
    /// <summary>What a processor sees of the XML parser feeding it.</summary>
    public interface IXMLParser
    {
        /// <summary>The open elements, innermost first; an element is on it during its own open and close calls.</summary>
        XMLTagStack TagStack { get; }
    }

    /// <summary>Receives the markup of an XML document in document order.</summary>
    public interface IXMLProcessor
    {
        void OnBegin(IXMLParser xmlParser);

        void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle);

        void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText);

        void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose);

        void OnDirective(IXMLParser xmlParser, XMLElementText elementText);

        void OnComment(IXMLParser xmlParser, XMLElementText elementText);

        void OnEnd(IXMLParser xmlParser);
    }

    /// <summary>The open XML elements, index 0 the innermost (the current element), Count - 1 the root.</summary>
    public class XMLTagStack : IReadOnlyList<XMLElementOpen>
    {
        private readonly List<XMLElementOpen> _listOpen = new List<XMLElementOpen>();

        public int Count => _listOpen.Count;

        public XMLElementOpen this[int iIndex] => _listOpen[_listOpen.Count - 1 - iIndex];

        /// <summary>The innermost open element, or null.</summary>
        public XMLElementOpen Current => _listOpen.Count == 0 ? null : _listOpen[_listOpen.Count - 1];

        /// <summary>The index (0 = innermost) of the first element from iFromIndex outwards that matches, or -1.</summary>
        public int IndexOf(int iFromIndex, Func<XMLElementOpen, bool> funcMatch)
        {
            for (int ii = Math.Max(0, iFromIndex); ii < _listOpen.Count; ii++)
            {
                if (funcMatch(this[ii])) return ii;
            }
            return -1;
        }

        public int IndexOf(string strName) => IndexOf(0, element => element.Name == strName);

        public void Push(XMLElementOpen elementOpen) => _listOpen.Add(elementOpen);

        public XMLElementOpen Pop()
        {
            if (_listOpen.Count == 0) return null;
            XMLElementOpen elementOpen = _listOpen[_listOpen.Count - 1];
            _listOpen.RemoveAt(_listOpen.Count - 1);
            return elementOpen;
        }

        public void Clear() => _listOpen.Clear();

        public IEnumerator<XMLElementOpen> GetEnumerator()
        {
            for (int ii = 0; ii < _listOpen.Count; ii++) yield return this[ii];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
