// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
    /// <summary>XML text, comment or directive; Content as written (character references not decoded, CDATA without its markers).</summary>
    public class XMLElementText : MLElementText
    {
        public XMLElementText(string strContent, bool bCData = false) : base(strContent)
        {
            IsCData = bCData;
        }

        /// <summary>True when the text came from a CDATA section (taken literally).</summary>
        public bool IsCData { get; }
    }

    /// <summary>An XML opening tag; names keep their case and prefix.</summary>
    public class XMLElementOpen : MLElementOpen
    {
        public XMLElementOpen(string strName) : base(strName)
        {
        }

        /// <summary>The attributes (the maker's spelling, same bag as ParsedParameters).</summary>
        public ParameterBag ParsedParamters => ParsedParameters;

        public XMLElementClose CreateClose() => new XMLElementClose(this);
    }

    /// <summary>An XML closing tag; OpenTag is the opening tag it closes when the parser found one.</summary>
    public class XMLElementClose : MLElementClose
    {
        public XMLElementClose(string strName) : base(strName)
        {
        }

        public XMLElementClose(XMLElementOpen elementOpen) : base(elementOpen.Name)
        {
            OpenTag = elementOpen;
        }

        public XMLElementOpen OpenTag { get; set; }
    }
}
