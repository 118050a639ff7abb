// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.Core.WEB.Markup.ML.Elements
{
    /// <summary>A piece of markup as met by a parser: text, an opening tag or a closing tag.</summary>
    public abstract class MLElement
    {
    }

    /// <summary>Text, a comment or a directive; Content is the source text as written (character references not decoded).</summary>
    public class MLElementText : MLElement
    {
        public MLElementText(string strContent)
        {
            Content = strContent ?? string.Empty;
        }

        public string Content { get; set; }

        public override string ToString() => Content;
    }

    /// <summary>An opening tag with its attributes (values as written, character references not decoded).</summary>
    public class MLElementOpen : MLElement
    {
        private ParameterBag _parsedParameters;

        public MLElementOpen(string strName)
        {
            Name = strName ?? string.Empty;
        }

        public string Name { get; protected set; }

        public ParameterBag ParsedParameters
        {
            get { return _parsedParameters ??= new ParameterBag(); }
            set { _parsedParameters = value; }
        }

        public bool HasParameters => _parsedParameters != null && _parsedParameters.Count > 0;

        public override string ToString() => "<" + Name + ">";
    }

    /// <summary>A closing tag.</summary>
    public class MLElementClose : MLElement
    {
        public MLElementClose(string strName)
        {
            Name = strName ?? string.Empty;
        }

        public string Name { get; protected set; }

        public override string ToString() => "</" + Name + ">";
    }
}
