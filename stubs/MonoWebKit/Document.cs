// Stand-in for the document of Mono's WebKit browser engine (Mono.WebBrowser.DOM.IDocument): an HtmlAgilityPack document.
using System;
using System.Linq;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class Document : Node, IDocument
    {
        public Document(HtmlDocument html) : base(html.DocumentNode)
        {
        }

        /// <summary>The document's elements of a tag, in document order (HTML tag names are case-insensitive).</summary>
        public IElementCollection GetElementsByTagName(string id) =>
            new ElementCollection(_node.Descendants(id.ToLowerInvariant()).Select(n => new Element(n)));

        /// <summary>
        /// A DOM document creates, finds and reports elements, text and page properties through
        /// these members, but in this stub each one, and subscribing to LoadStopped, throws
        /// NotSupportedException.
        /// </summary>
        public IAttribute CreateAttribute(string name) => throw new NotSupportedException();
        public IElement CreateElement(string tagName) => throw new NotSupportedException();
        public IElement GetElementById(string id) => throw new NotSupportedException();
        public IElement GetElement(int x, int y) => throw new NotSupportedException();
        public void Write(string text) => throw new NotSupportedException();
        public string InvokeScript(string script) => throw new NotSupportedException();
        public IElement Active => throw new NotSupportedException();
        public string ActiveLinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IElementCollection Anchors => throw new NotSupportedException();
        public IElementCollection Applets => throw new NotSupportedException();
        public string Background { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string BackColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IElement Body => throw new NotSupportedException();
        public string Charset { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string Cookie { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IElement DocumentElement => throw new NotSupportedException();
        public IDocumentType DocType => throw new NotSupportedException();
        public string Domain => throw new NotSupportedException();
        public string ForeColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IElementCollection Forms => throw new NotSupportedException();
        public IElementCollection Images => throw new NotSupportedException();
        public IDOMImplementation Implementation => throw new NotSupportedException();
        public string LinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IElementCollection Links => throw new NotSupportedException();
        public IStylesheetList Stylesheets => throw new NotSupportedException();
        public string Title { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string Url => throw new NotSupportedException();
        public string VisitedLinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IWindow Window => throw new NotSupportedException();
        public event EventHandler LoadStopped { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
    }
}
