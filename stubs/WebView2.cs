// Stand-in for the WebView2 runtime off Windows: shows the fetched page's text; runs no script.
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core {
    public enum CoreWebView2PermissionState { Default, Deny }
    public class CoreWebView2PermissionRequestedEventArgs { public CoreWebView2PermissionState State; }
    public class CoreWebView2NewWindowRequestedEventArgs { public string Uri; public bool Handled; }
    public class CoreWebView2NavigationStartingEventArgs { public string Uri; public bool Cancel; }
    public class CoreWebView2NavigationCompletedEventArgs { public bool IsSuccess; public WebExceptionStatus WebErrorStatus; }
    public class CoreWebView2Settings { public bool AreDevToolsEnabled = true, AreHostObjectsAllowed = true; }

    public class CoreWebView2Environment {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder) {
            System.IO.Directory.CreateDirectory(userDataFolder); return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2 {
        internal Control view;
        public CoreWebView2Settings Settings = new CoreWebView2Settings();
        /// <summary>
        /// These handlers are public delegate fields rather than events as in WebView2, so tests
        /// can raise them; Navigate throws when one is unset.
        /// </summary>
        public EventHandler<CoreWebView2PermissionRequestedEventArgs> PermissionRequested;
        public EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
        public EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public async void Navigate(string uri) {
            var start = new CoreWebView2NavigationStartingEventArgs { Uri = uri };
            NavigationStarting(this, start);
            var done = new CoreWebView2NavigationCompletedEventArgs();
            if (start.Cancel) done.WebErrorStatus = WebExceptionStatus.RequestCanceled;
            else try { view.Text = await new WebClient().DownloadStringTaskAsync(uri); done.IsSuccess = true; }
            catch (WebException error) { view.Text = error.Message; done.WebErrorStatus = error.Status; }
            NavigationCompleted(this, done);
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms {
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : TextBox {
        public CoreWebView2 CoreWebView2;
        public WebView2() { Multiline = true; ReadOnly = true; }
        /// <summary>
        /// If this is set before EnsureCoreWebView2Async, it fails on a null CoreWebView2, while
        /// WebView2 starts initialization itself.
        /// </summary>
        public Uri Source { set { CoreWebView2.Navigate(value.AbsoluteUri); } }
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment) { CoreWebView2 = new CoreWebView2 { view = this }; return Task.FromResult(0); }
    }
}
