// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    /// <summary>HTML text, comment or directive; Content as written in the source.</summary>
    public class HTMLElementText : MLElementText
    {
        public HTMLElementText(string strContent) : base(strContent)
        {
        }
    }

    /// <summary>An HTML opening tag: NameID for known elements, Name always (lower case for known elements).</summary>
    public class HTMLElementOpen : MLElementOpen
    {
        public HTMLElementOpen(TagID tagID) : base(tagID.ToName() ?? string.Empty)
        {
            NameID = tagID;
        }

        public HTMLElementOpen(string strName) : base(strName)
        {
            NameID = TagIDHelper.FromName(strName);
            if (NameID != TagID.Unknown && NameID != TagID.Invalid) Name = NameID.ToName();
        }

        public TagID NameID { get; }

        /// <summary>True for elements that have no content or closing tag (br, img, meta ...).</summary>
        public bool IsVoid => NameID.IsVoid();

        /// <summary>The closing tag that matches this tag.</summary>
        public HTMLElementClose CreateClose() => new HTMLElementClose(this);

        /// <summary>A copy with its own attribute bag.</summary>
        public HTMLElementOpen Clone()
        {
            HTMLElementOpen elementCopy = NameID == TagID.Unknown ? new HTMLElementOpen(Name) : new HTMLElementOpen(NameID);
            if (HasParameters) elementCopy.ParsedParameters = ParsedParameters.Clone();
            return elementCopy;
        }
    }

    /// <summary>An HTML closing tag; OpenTag is the opening tag it closes when the parser found one.</summary>
    public class HTMLElementClose : MLElementClose
    {
        public HTMLElementClose(TagID tagID) : base(tagID.ToName() ?? string.Empty)
        {
            NameID = tagID;
        }

        public HTMLElementClose(string strName) : base(strName)
        {
            NameID = TagIDHelper.FromName(strName);
            if (NameID != TagID.Unknown && NameID != TagID.Invalid) Name = NameID.ToName();
        }

        public HTMLElementClose(HTMLElementOpen elementOpen) : base(elementOpen.Name)
        {
            NameID = elementOpen.NameID;
            OpenTag = elementOpen;
        }

        public TagID NameID { get; }

        public HTMLElementOpen OpenTag { get; set; }
    }
}
