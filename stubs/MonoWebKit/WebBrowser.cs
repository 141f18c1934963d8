// Stand-in for Mono's WebKit browser engine (Mono.WebKit.WebBrowser in mono-webkit): loads the local HTML file it is
// navigated to, at once, and raises the load events Mono's System.Windows.Forms.WebBrowser waits for.
using System;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Document _document;

        /// <summary>
        /// Reports success without making any view for the handle or size.
        /// </summary>
        public bool Load(IntPtr handle, int width, int height) => true;
        public void Shutdown() => _document = null;
        public IDocument Document => _document;
        public INavigation Navigation => this;

        /// <summary>Reads the file of a file URL into the document and tells the control it has loaded.</summary>
        public void Go(string url)
        {
            // Only the local file behind the URL is read, all at once, and all three load events
            // fire before Go returns; a real browser engine fetches the page in the background and
            // raises them later.
            LoadStarted?.Invoke(this, new LoadStartedEventArgs(url, null));
            HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
            html.Load(new Uri(url).LocalPath);
            _document = new Document(html);
            LoadCommited?.Invoke(this, new LoadCommitedEventArgs(url));
            LoadFinished?.Invoke(this, new LoadFinishedEventArgs(url));
        }

        /// <summary>
        /// Of these events only the three load events are ever raised here; a real engine also
        /// reports progress, status changes, alerts and new windows.
        /// </summary>
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event NodeEventHandler MouseClick;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event ProgressChangedEventHandler ProgressChanged;
        public event AlertEventHandler Alert;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;

        /// <summary>
        /// Everything from here down throws NotSupportedException, including rendering HTML from a
        /// string, history navigation, reload and stop.
        /// </summary>
        public void FocusIn(FocusOption focus) => throw new NotSupportedException();
        public void FocusOut() => throw new NotSupportedException();
        public void Activate() => throw new NotSupportedException();
        public void Deactivate() => throw new NotSupportedException();
        public void Resize(int width, int height) => throw new NotSupportedException();
        public void Render(byte[] data) => throw new NotSupportedException();
        public void Render(string html) => throw new NotSupportedException();
        public void Render(string html, string uri, string contentType) => throw new NotSupportedException();
        public void ExecuteScript(string script) => throw new NotSupportedException();
        public bool Initialized => throw new NotSupportedException();
        public IWindow Window => throw new NotSupportedException();
        public bool Offline { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public event NodeEventHandler KeyDown { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler KeyPress { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler KeyUp { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseDoubleClick { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseDown { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseEnter { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseLeave { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseMove { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NodeEventHandler MouseUp { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        public event NavigationRequestedEventHandler NavigationRequested { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }

        public bool Back() => throw new NotSupportedException();
        public bool Forward() => throw new NotSupportedException();
        public void Home() => throw new NotSupportedException();
        public void Reload() => throw new NotSupportedException();
        public void Reload(ReloadOption option) => throw new NotSupportedException();
        public void Stop() => throw new NotSupportedException();
        public void Go(int index) => throw new NotSupportedException();
        public void Go(int index, bool relative) => throw new NotSupportedException();
        public void Go(string url, LoadFlags flags) => throw new NotSupportedException();
        public bool CanGoBack => throw new NotSupportedException();
        public bool CanGoForward => throw new NotSupportedException();
        public int HistoryCount => throw new NotSupportedException();
    }
}
