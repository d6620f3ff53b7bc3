/*
 * Tests for QuantWindow that run its message loop with the WebView2 stub, then read the report it
 * writes or raise the handlers it installed on the core view. Started and Report are the shared
 * setup, and each test runs its own window. The checks cover the report text, navigation limits,
 * new-window and permission handling, and the settings QuantWindow turns off.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Xunit;

public class QuantWindowTests {
    /// <summary>
    /// Application.Run blocks until the window closes, so the window has to close itself before its
    /// view's handlers can be returned.
    /// </summary>
    static CoreWebView2 Started() { var window = new QuantWindow(true); var view = (WebView2)window.Controls[0]; Application.Run(window); return view.CoreWebView2; }
    static string Report() { return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "self-test.txt")); }

    /// <summary>
    /// The stubbed fetch is expected to fail name resolution, and the window is expected to record
    /// the status name after "FAIL: ".
    /// </summary>
    [Fact] public void SelfTest() { Started(); Assert.Equal("FAIL: NameResolutionFailure", Report()); }

    [Fact] public void StartupFailure() {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", "/dev/null");
        // The finally block clears the variable again so later tests in the process see a normal
        // environment.
        try { Started(); Assert.Matches("^FAIL: .*/dev/null", Report()); } finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", null); }
    }

    [Fact] public void NavigationStaysOnHost() {
        var web = Started();
        var home = new CoreWebView2NavigationStartingEventArgs { Uri = "https://research-host.example/" };
        var plain = new CoreWebView2NavigationStartingEventArgs { Uri = "http://research-host.example/" };
        var other = new CoreWebView2NavigationStartingEventArgs { Uri = "https://other.example/" };
        web.NavigationStarting(null, home); web.NavigationStarting(null, plain);
        // HTTPS on the host is allowed. Plain HTTP on the same host is cancelled quietly, and
        // another host is cancelled and also raises Win32Exception.
        Assert.Throws<Win32Exception>(() => web.NavigationStarting(null, other));
        Assert.True(!home.Cancel && plain.Cancel && other.Cancel);
    }

    [Fact] public void NewWindowsAndPermissions() {
        var web = Started();
        var permission = new CoreWebView2PermissionRequestedEventArgs();
        var window = new CoreWebView2NewWindowRequestedEventArgs { Uri = "https://other.example/" };
        web.PermissionRequested(null, permission);
        Assert.Throws<Win32Exception>(() => web.NewWindowRequested(null, window));
        // Handled must be set even though the handler throws, so it has to be set before the
        // throwing call.
        Assert.True(window.Handled && permission.State == CoreWebView2PermissionState.Deny);
        Assert.False(web.Settings.AreDevToolsEnabled || web.Settings.AreHostObjectsAllowed);
    }
}
