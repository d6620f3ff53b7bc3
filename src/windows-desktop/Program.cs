/*
 * Shows one web research page in a WinForms window through WebView2, keeping page navigation on a
 * single HTTPS host and passing other HTTPS links to the system's default handler. Main passes a
 * self-test flag into QuantWindow. When the form is shown, it creates a WebView2 environment with
 * a per-user profile, restricts its settings, wires the handlers and then loads the home page. In
 * self-test mode the window stays invisible, writes a PASS or FAIL line to self-test.txt next to
 * the executable, and closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

static class Program {
    [STAThread]
    static void Main(string[] args) {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // Self-test turns on only when the first argument is exactly "--self-test"; anything else
        // opens the normal window.
        Application.Run(new QuantWindow(args.Length > 0 && args[0] == "--self-test"));
    }
}

sealed class QuantWindow : Form {
    const string Home = "https://research-host.example/taiwan-quant/index.html";
    readonly WebView2 view = new WebView2();
    readonly bool selfTest;
    protected override bool ShowWithoutActivation { get { return selfTest; } }
    public QuantWindow(bool test) {
        selfTest = test;
        Text = "DALRENOR 台股研究室";
        Width = 1280; Height = 850; MinimumSize = new Size(400, 600);
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.FromArgb(8, 15, 28);
        if (test) { ShowInTaskbar = false; Opacity = 0; WindowState = FormWindowState.Minimized; }
        view.Dock = DockStyle.Fill;
        Controls.Add(view);
        // Setup is awaited inside this handler, so the try below is the only place its failures
        // are caught.
        Shown += async (sender, e) => {
            string profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DALRENOR", "TaiwanQuant", "WebView");
            try {
                // Passing null lets WebView2 find the installed runtime; cookies and cache go to
                // the profile folder.
                var environment = await CoreWebView2Environment.CreateAsync(null, profile);
                await view.EnsureCoreWebView2Async(environment);
                view.CoreWebView2.Settings.AreDevToolsEnabled = false;
                view.CoreWebView2.Settings.AreHostObjectsAllowed = false;
                view.CoreWebView2.PermissionRequested += (s, p) => p.State = CoreWebView2PermissionState.Deny;
                view.CoreWebView2.NewWindowRequested += (s, p) => { p.Handled = true; OpenExternal(p.Uri); };
                view.CoreWebView2.NavigationStarting += (s, p) => {
                    Uri u; if (Uri.TryCreate(p.Uri, UriKind.Absolute, out u) && u.Scheme == "https" && u.Host == "research-host.example") return;
                    p.Cancel = true; OpenExternal(p.Uri);
                };
                view.CoreWebView2.NavigationCompleted += (s, p) => {
                    // The first completed navigation decides the result, and closing ends the
                    // test.
                    if (selfTest) { File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "self-test.txt"), p.IsSuccess ? "PASS: WebView2 initialized and HTTPS navigation completed" : "FAIL: " + p.WebErrorStatus); Close(); }
                };
                view.Source = new Uri(Home);
            } catch (Exception error) {
                if (selfTest) { File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "self-test.txt"), "FAIL: " + error.Message); Close(); return; }
                MessageBox.Show("無法啟動桌面介面。請確認 Microsoft Edge WebView2 Runtime 已安裝。\n\n" + error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
        };
    }
    /// <summary>
    /// Unparsable and non-https values do nothing, so only https links are opened.
    /// </summary>
    static void OpenExternal(string value) {
        Uri u; if (Uri.TryCreate(value, UriKind.Absolute, out u) && u.Scheme == "https") Process.Start(new ProcessStartInfo(value) { UseShellExecute = true });
    }
}
