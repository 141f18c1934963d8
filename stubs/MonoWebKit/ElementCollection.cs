// Stand-in for an element list of Mono's WebKit browser engine (Mono.WebBrowser.DOM.IElementCollection): the elements in order.
using System;
using System.Collections;
using System.Collections.Generic;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class ElementCollection : ArrayList, IElementCollection
    {
        public ElementCollection(IEnumerable<Element> elements) : base(new List<Element>(elements))
        {
        }

        IElement IElementCollection.this[int index] { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        INode INodeList.this[int index] { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    }
}
