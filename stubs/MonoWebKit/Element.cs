// Stand-in for an element of Mono's WebKit browser engine (Mono.WebBrowser.DOM.IElement): an HtmlAgilityPack element.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class Element : Node, IElement
    {
        public Element(HtmlNode node) : base(node)
        {
        }

        /// <summary>The child elements (not the text between them).</summary>
        public IElementCollection Children =>
            new ElementCollection(_node.ChildNodes.Where(n => n.NodeType == HtmlNodeType.Element).Select(n => new Element(n)));

        /// <summary>The text as a browser shows it: entities decoded, runs of white space as one space.</summary>
        public string InnerText
        {
            get => Regex.Replace(HtmlEntity.DeEntitize(_node.InnerText), @"\s+", " ").Trim();
            // Setting the text throws here, whereas a DOM element replaces its content with the
            // new text.
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// These members throw NotSupportedException in this stub, whereas a DOM element reads and
        /// sets its attributes, markup, style and scroll position, and reports its tag name and
        /// size.
        /// </summary>
        public IElement AppendChild(IElement child) => throw new NotSupportedException();
        public void Blur() => throw new NotSupportedException();
        public void Focus() => throw new NotSupportedException();
        public bool HasAttribute(string name) => throw new NotSupportedException();
        public string GetAttribute(string name) => throw new NotSupportedException();
        public IElementCollection GetElementsByTagName(string id) => throw new NotSupportedException();
        public void ScrollIntoView(bool alignWithTop) => throw new NotSupportedException();
        public void SetAttribute(string name, string value) => throw new NotSupportedException();
        public IElementCollection All => throw new NotSupportedException();
        public int ClientWidth => throw new NotSupportedException();
        public int ClientHeight => throw new NotSupportedException();
        public int ScrollHeight => throw new NotSupportedException();
        public int ScrollWidth => throw new NotSupportedException();
        public int ScrollLeft { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ScrollTop { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int OffsetHeight => throw new NotSupportedException();
        public int OffsetWidth => throw new NotSupportedException();
        public int OffsetLeft => throw new NotSupportedException();
        public int OffsetTop => throw new NotSupportedException();
        public IElement OffsetParent => throw new NotSupportedException();
        public string InnerHTML { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string OuterText { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string OuterHTML { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string Style { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int TabIndex { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string TagName => throw new NotSupportedException();
        public bool Disabled { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public Stream ContentStream => throw new NotSupportedException();
    }
}
