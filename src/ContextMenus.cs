/*
 * Builds the tray icon's context menu and drives reader monitoring from it. Create queries readers
 * from both SDKs and records them up to the app mode's parallel-reader limit in the
 * AvailableReader lists. It makes the first recorded reader active, then starts monitoring. After
 * each start or stop, the tray icon image, the balloon tip and the paired start/stop items are set
 * to match the result, with exactly one of the two items enabled. Create must run before any
 * handler, since they use the notify icon and menu items it assigns.
 */
using System;
using System.Windows.Forms;
using NFC21_SDK_Common;
using NFC21_SDK_UFR;
using NFC21_SDK_PCSC;
using NFC21_SDK_Common.Model;
using System.Collections.Generic;
using NLog;
using NLog.Config;
using System.Drawing;
using de.talnolio.reader;
using Application = System.Windows.Forms.Application;

namespace de.talnolio.reader
{
    class ContextMenus : IDisposable
    {
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Passed to StartMonitoring and StopMonitoring by the menu commands; Exit passes false
        /// instead.
        /// </summary>
        private readonly bool addressAll = true;
        
        /// <summary>
        /// Each ContextMenus has its own MonitorSingleton instance, while selectedApiType set in
        /// Create is static on that type and therefore shared.
        /// </summary>
        private MonitorSingleton monitor = new MonitorSingleton();
        private Icon Active;
        private bool isAboutLoaded = false;
        /// <summary>
        /// Assigned in Create; every handler that changes the icon or shows a balloon tip depends
        /// on it.
        /// </summary>
        private NotifyIcon ni;

        private Icon noReader;
        private Icon notActive;

        private ToolStripMenuItem start_monitoring_item;
        private ToolStripMenuItem stop_monitoring_item;

        /// <summary>
        /// Releases the two monitoring items held in fields and nulls them, so a second call does
        /// nothing.
        /// </summary>
        public void Dispose() {
            if (start_monitoring_item != null) {
                start_monitoring_item.Dispose();
                start_monitoring_item = null;
            }
            if (stop_monitoring_item != null) {
                stop_monitoring_item.Dispose();
                stop_monitoring_item = null;
            }
        }

        public ContextMenuStrip Create(NotifyIcon ni)
        {
            var menu = new ContextMenuStrip();
            this.ni = ni;
            Active = Properties.Resources.icon_on;
            notActive = Properties.Resources.icon_off;
            noReader = Properties.Resources.icon_neutral;


            // start monitoring
            start_monitoring_item = new ToolStripMenuItem();
            start_monitoring_item.Padding = new Padding(8);
            start_monitoring_item.Text = Properties.Resources.app_startmonitoring;
            start_monitoring_item.Click += Click_Start_Monitoring;
            menu.Items.Add(start_monitoring_item);

            // stop monitoring
            stop_monitoring_item = new ToolStripMenuItem();
            stop_monitoring_item.Padding = new Padding(8);
            stop_monitoring_item.Text = Properties.Resources.app_stopmonitoring;
            stop_monitoring_item.Click += Click_Stop_Monitoring;
            // Starts disabled because nothing is monitored yet; startMonitoring at the end of
            // Create sets the real state.
            stop_monitoring_item.Enabled = false;
            menu.Items.Add(stop_monitoring_item);

            // Devices
            var devices = new ToolStripMenuItem();
            devices.Padding = new Padding(8);
            devices.Text = Properties.Resources.app_devices;
            devices.Click += DevicesOnClick;

            // Each SDK is queried in its own try block, so a failure leaves that SDK's list empty
            // while the other SDK's readers still load.
            List<NfcDevice> pcscReaders = new List<NfcDevice>();
            try {
                LOG.Debug("Loading PCSC-SDK for devices");
                INfcApi api = new NfcApiPcsc();
                pcscReaders = api.GetReaders(false);
            } catch (Exception e) {
                LOG.Error("Could not load PCSC readers", e);
            }

            List<NfcDevice> ufrReaders = new List<NfcDevice>();
            try {
                LOG.Debug("Loading UFR-SDK for devices");
                NfcApiUfr api = new NfcApiUfr();
                ufrReaders = api.GetAllReaders();
            } catch (Exception e) {
                LOG.Error("Could not load UFR readers", e);
            }

            // isFirst turns true once the first accepted reader has been made active, so later
            // readers only get listed.
            bool isFirst = false;
            int i = 0;
            // The limit stays 0 for any mode other than BUSINESS or PUBLIC, so no readers are
            // recorded and no active reader is chosen.
            int limit = 0;
            if (Program.Mode == Program.AppMode.BUSINESS) {
                limit = Program.PARALLEL_READERS_BUSINESS;
            } else if (Program.Mode == Program.AppMode.PUBLIC) {
                limit = Program.PARALLEL_READERS_PUBLIC;
            }

            // The counter i is shared by both loops, so uFR readers fill the limit first and PC/SC
            // readers get only the slots left. With a limit of 2 and three uFR readers, two are
            // recorded and the PC/SC loop breaks at once.
            foreach (NfcDevice ufrReader in ufrReaders) {
                if (i < limit) {
                    AvailableReader.Reader reader = new AvailableReader.Reader {
                        ReaderName = ufrReader.ReaderName(), SerialNb = ufrReader.SerialNb, IsActive = true
                    };
                    // Appends to a static list shared with other classes; Create does not clear it
                    // first.
                    AvailableReader.availableUfrReader.Add(reader);
                    if (!isFirst) {
                        // The first accepted reader's name goes to settings and its API type to
                        // the static monitor field, so uFR takes precedence over PC/SC.
                        Properties.Settings.Default.activeReader = ufrReader.ReaderName();
                        MonitorSingleton.selectedApiType = ufrReader.ReaderType().ApiType;
                        isFirst = true;
                    }
                } else {
                    break;
                }
                i++;
            }

            foreach (NfcDevice pcscReader in pcscReaders) {
                if (i < limit) {
                    AvailableReader.Reader reader = new AvailableReader.Reader {
                        ReaderName = pcscReader.ReaderName(), SerialNb = pcscReader.SerialNb, IsActive = true
                    };
                    AvailableReader.availablePcscReader.Add(reader);
                    if (!isFirst) {
                        Properties.Settings.Default.activeReader = pcscReader.ReaderName();
                        MonitorSingleton.selectedApiType = pcscReader.ReaderType().ApiType;
                        isFirst = true;
                    }
                } else {
                    break;
                }
                i++;
            }
            menu.Items.Add(devices);

            // Settings
            var selections = new ToolStripMenuItem ();
            selections.Padding = new Padding (8);
            selections.Text = Properties.Resources.app_settings;
            selections.Click += SettingsOnClick;
            menu.Items.Add (selections);

            // About
            var aboutitem = new ToolStripMenuItem();
            aboutitem.Padding = new Padding(8);
            aboutitem.Text = Properties.Resources.app_about;
            aboutitem.Click += About_Click;
            menu.Items.Add(aboutitem);

            // separator
            ToolStripSeparator separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            
            // exit
            var exit = new ToolStripMenuItem();
            exit.Padding = new Padding(8);
            exit.Text = Properties.Resources.app_close;
            exit.Click += Exit_Click;
            menu.Items.Add(exit);

            // Monitoring starts as soon as the menu is built, so the icon and item states reflect
            // the first result before the menu is returned.
            startMonitoring();
            return menu;
        }
        private void SettingsOnClick (object sender, EventArgs eventArgs) {
            var settings = new SettingsWindow ();
            settings.Show ();
        }

        /// <summary>
        /// ShowDialog blocks until the devices window closes. Only then are its flags read, and
        /// monitoring restarts only for the SDK whose active reader changed.
        /// </summary>
        private void DevicesOnClick(object sender, EventArgs eventArgs) {
            DevicesWindow devicesWindow = new DevicesWindow();
            devicesWindow.ShowDialog();
            if (devicesWindow.activeUfrReaderChanged)
            {
                monitor.StopMonitoringUfr(false);
                monitor.StartMonitoringUfr(false);
            }

            if (devicesWindow.activePcscReaderChanged)
            {
                monitor.StopMonitoringPcsc();
                monitor.StartMonitoringPcsc(false);
            }

            // Icon and items follow the window's activeReader flag rather than the outcome of the
            // restarts above.
            if (devicesWindow.activeReader)
            {
                showInfo(Properties.Resources.app_readeractive, Properties.Resources.app_readeractive_detail);
                ni.Icon = Active;
                stop_monitoring_item.Enabled = true;
                start_monitoring_item.Enabled = false;
            }
            else
            {
                ni.Icon = notActive;
                stop_monitoring_item.Enabled = false;
                start_monitoring_item.Enabled = true;
            }
        }

        private void DeviceitemOnClick(object sender, EventArgs eventArgs) {
            ToolStripMenuItem selecteditem = (ToolStripMenuItem)sender;
            useDeviceWithName(selecteditem.Text);
        }

        public void useDeviceWithName (String name) {
        }

        public void showInfo(String message, String detail)
        {
            // Reuses the icon's current BalloonTipIcon for every message.
            ni.ShowBalloonTip(10, message, detail, ni.BalloonTipIcon);
        }

        private void Click_Start_Monitoring(object sender, EventArgs e) {
            startMonitoring ();
        }

        private void Click_Stop_Monitoring(object sender, EventArgs e) {
            stopMonitoring();
        }

        /// <summary>
        /// StartMonitoring reports whether any reader was found. On false, the noReader icon is
        /// shown and the start item stays enabled so the user can retry.
        /// </summary>
        private void startMonitoring() {
            LOG.Debug("Starting monitoring");
            bool found = monitor.StartMonitoring(addressAll);
            if (!found)
            {
                showInfo(Properties.Resources.app_noreaderfound, Properties.Resources.app_noreaderfound_detail);
                ni.Icon = noReader;
                stop_monitoring_item.Enabled = false;
                start_monitoring_item.Enabled = true;
            }
            else
            {
                showInfo(Properties.Resources.app_readeractive, Properties.Resources.app_readeractive_detail);
                ni.Icon = Active;
                stop_monitoring_item.Enabled = true;
                start_monitoring_item.Enabled = false;
            }
        }

        private void stopMonitoring()
        {
            LOG.Debug("Stopping monitoring");
            monitor.StopMonitoring(addressAll);
            // Stopping shows the inactive icon, which differs from the noReader icon used when a
            // start found nothing.
            ni.Icon = notActive;
            stop_monitoring_item.Enabled = false;
            start_monitoring_item.Enabled = true;
        }

        private void About_Click(object sender, EventArgs e) {
            // The flag limits the app to one open about window; the Closed handler clears it so a
            // later click opens a new one.
            if(!isAboutLoaded)
            {
                isAboutLoaded = true;
                var form = new AboutScreen();
                form.Closed += (s, args) => isAboutLoaded = false;
                form.Show();
            }
        }

        private void Exit_Click(object sender, EventArgs e) {
            // Monitoring is stopped before exiting, here with false rather than addressAll.
            monitor.StopMonitoring(false);
            // MessageLoop is true when a WinForms message loop runs on this thread, so
            // Application.Exit can end it; otherwise the process is ended with exit code 1.
            if (Application.MessageLoop)
            {
                // WinForms app
                LOG.Debug("Closing application");
                Application.Exit();
            }
            else
            {
                // Console app
                LOG.Debug("Exiting environment");
                System.Environment.Exit(1);
            }
        }
    }
}
