// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Constant
{
    /// <summary>The known HTML element names; Unknown for any other name, Invalid for no element.</summary>
    public enum TagID
    {
        Invalid = -1,
        Unknown = 0,
        A, Abbr, Acronym, Address, Applet, Area, Article, Aside, Audio,
        B, Base, BaseFont, Bdi, Bdo, BGSound, Big, Blink, BlockQuote, Body, Br, Button,
        Canvas, Caption, Center, Cite, Code, Col, ColGroup,
        Data, DataList, DD, Del, Details, Dfn, Dialog, Dir, Div, DL, DT,
        Em, Embed,
        FieldSet, FigCaption, Figure, Font, Footer, Form, Frame, FrameSet,
        H1, H2, H3, H4, H5, H6, Head, Header, HGroup, HR, Html,
        I, IFrame, Img, Input, Ins, IsIndex,
        Kbd, Keygen,
        Label, Legend, LI, Link, Listing,
        Main, Map, Mark, Marquee, Menu, MenuItem, Meta, Meter,
        Nav, NoBr, NoEmbed, NoFrames, NoScript,
        Object, OL, OptGroup, Option, Output,
        P, Param, Picture, PlainText, Pre, Progress,
        Q,
        RP, RT, Ruby,
        S, Samp, Script, Search, Section, Select, Slot, Small, Source, Span, Strike, Strong, Style, Sub, Summary, Sup, Svg,
        Table, TBody, TD, Template, TextArea, TFoot, TH, THead, Time, Title, TR, Track, TT,
        U, UL,
        Var, Video,
        Wbr,
        Xmp,

        Anchor = A,
        div = Div,
        p = P,
        i = I
    }

    /// <summary>Maps element names to TagID and back, and knows which elements have no content.</summary>
    public static class TagIDHelper
    {
        private static readonly Dictionary<string, TagID> _dictByName = new Dictionary<string, TagID>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<TagID, string> _dictNames = new Dictionary<TagID, string>();
        private static readonly HashSet<TagID> _setVoid = new HashSet<TagID>
        {
            TagID.Area, TagID.Base, TagID.BaseFont, TagID.BGSound, TagID.Br, TagID.Col, TagID.Embed, TagID.Frame, TagID.HR,
            TagID.Img, TagID.Input, TagID.IsIndex, TagID.Keygen, TagID.Link, TagID.Meta, TagID.Param, TagID.Source, TagID.Track, TagID.Wbr
        };

        static TagIDHelper()
        {
            foreach (TagID tagID in Enum.GetValues<TagID>())
            {
                if (tagID == TagID.Invalid || tagID == TagID.Unknown || _dictNames.ContainsKey(tagID)) continue;
                _dictNames[tagID] = NameOfValue(tagID);
            }
            foreach (KeyValuePair<TagID, string> pair in _dictNames)
            {
                _dictByName[pair.Value] = pair.Key;
            }
        }

        /// <summary>The TagID of an element name (any case); Unknown when not an HTML element.</summary>
        public static TagID FromName(string strName)
        {
            if (string.IsNullOrEmpty(strName)) return TagID.Invalid;
            return _dictByName.TryGetValue(strName, out TagID tagID) ? tagID : TagID.Unknown;
        }

        /// <summary>The lower-case element name of a TagID; null for Unknown and Invalid.</summary>
        public static string ToName(this TagID tagID)
        {
            return _dictNames.TryGetValue(tagID, out string strName) ? strName : null;
        }

        /// <summary>True for elements that never have content or a closing tag (br, img, meta, link ...).</summary>
        public static bool IsVoid(this TagID tagID) => _setVoid.Contains(tagID);

        private static string NameOfValue(TagID tagID)
        {
            // the synonyms share values with the canonical names; pick the canonical one by declaration order
            foreach (string strName in Enum.GetNames<TagID>())
            {
                if (strName == "Anchor" || strName == "div" || strName == "p" || strName == "i") continue;
                if (Enum.Parse<TagID>(strName) == tagID) return strName.ToLowerInvariant();
            }
            return tagID.ToString().ToLowerInvariant();
        }
    }
}
