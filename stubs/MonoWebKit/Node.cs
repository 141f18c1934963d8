// Stand-in for a DOM node of Mono's WebKit browser engine (Mono.WebBrowser.DOM.INode): an HtmlAgilityPack node.
using System;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public abstract class Node : INode
    {
        protected readonly HtmlNode _node;

        protected Node(HtmlNode node)
        {
            _node = node;
        }

        /// <summary>
        /// A DOM node inserts, replaces and removes children, and reports its parent, siblings,
        /// attributes and node type; in this stub each of these members throws
        /// NotSupportedException.
        /// </summary>
        public INode InsertBefore(INode newChild, INode refChild) => throw new NotSupportedException();
        public INode ReplaceChild(INode newChild, INode oldChild) => throw new NotSupportedException();
        public INode RemoveChild(INode child) => throw new NotSupportedException();
        public INode AppendChild(INode child) => throw new NotSupportedException();
        public void FireEvent(string eventName) => throw new NotSupportedException();
        public void AttachEventHandler(string eventName, EventHandler handler) => throw new NotSupportedException();
        public void DetachEventHandler(string eventName, EventHandler handler) => throw new NotSupportedException();
        public void AttachEventHandler(string eventName, Delegate handler) => throw new NotSupportedException();
        public void DetachEventHandler(string eventName, Delegate handler) => throw new NotSupportedException();
        public IAttributeCollection Attributes => throw new NotSupportedException();
        public INodeList ChildNodes => throw new NotSupportedException();
        public INode FirstChild => throw new NotSupportedException();
        public INode LastChild => throw new NotSupportedException();
        public string LocalName => throw new NotSupportedException();
        public INode Next => throw new NotSupportedException();
        public IDocument Owner => throw new NotSupportedException();
        public INode Parent => throw new NotSupportedException();
        public INode Previous => throw new NotSupportedException();
        public NodeType Type => throw new NotSupportedException();
        public string Value { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public IntPtr AccessibleObject => throw new NotSupportedException();
        /// <summary>
        /// Subscribing to any of these events throws NotSupportedException, so code that attaches a
        /// click, key or mouse handler fails at the moment it subscribes, not when input arrives.
        /// </summary>
        public event NodeEventHandler Click { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler DoubleClick { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler KeyDown { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler KeyPress { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler KeyUp { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseDown { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseEnter { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseLeave { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseMove { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseOver { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseUp { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler OnFocus { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler OnBlur { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
    }
}
