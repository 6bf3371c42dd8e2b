/*
 * Wraps a system-tray icon. The constructor only creates the icon; Display must be called before
 * it shows up, and it wires the click handler, icon, tooltip and context menu. ShowInfo pops up a
 * balloon on the icon, and Dispose releases it.
 */
using NLog;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace de.talnolio.reader
{
internal class TrayIconClass : IDisposable
{
    private static readonly NLog.Logger LOG = LogManager.GetCurrentClassLogger();
        
    private readonly NotifyIcon ni;

    private Icon readerActive = null;
    private Icon readerNotActive = null;
        
    public TrayIconClass()
    {
        ni = new NotifyIcon();
    }

    public void Dispose()
    {
        ni.Dispose();
    }

    public void Display()
    {
        // Attach a MouseClick event.
        ni.MouseClick += new MouseEventHandler(ni_MouseClick);

        readerActive = Properties.Resources.icon_on;
        readerNotActive = Properties.Resources.icon_off;
            
        ni.Icon = readerActive;

        // The Text property sets the text that will be displayed,
        // in a tooltip, when the mouse hovers over the systray icon.
        ni.Text = "TALNOLIO Reader";
        ni.Visible = true;
            
        ContextMenus cm = new ContextMenus();
        ni.ContextMenuStrip = cm.Create(ni);
    }

    public void ShowInfo(string message, string detail)
    {
        // The first argument is the timeout in milliseconds, and the balloon reuses whatever
        // BalloonTipIcon the NotifyIcon already has.
        ni.ShowBalloonTip(10, message, detail, ni.BalloonTipIcon);
    }

    void ni_MouseClick(object sender, MouseEventArgs e)
    {
        // Handle mouse button clicks.
        if (e.Button == MouseButtons.Left)
        {
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = "https://talnolio.example",
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(psi);
        }
    }
}
}
