/*
 * Starts the tray application. A named mutex limits it to one running instance. Unless an argument
 * contains "noSplash", it shows the splash screen, then runs a Windows Forms message loop with the
 * tray icon until Application.Exit is called, which a session ending also triggers. It also holds
 * the app mode and the per-API reader caps that MonitorSingleton reads.
 */
using System;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using NLog;
using MessageBox = System.Windows.Forms.MessageBox;

namespace de.talnolio.reader
{
    static class Program
    {
        private static Mutex mutex;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public enum AppMode
        {
            PUBLIC,
            BUSINESS,
            INTERNAL
        }

        /// <summary>
        /// Read by MonitorSingleton to pick the reader cap; INTERNAL has no cap of its own, so the
        /// cap stays at 0.
        /// </summary>
        public static AppMode Mode = AppMode.PUBLIC;

        /// <summary>
        /// Caps on how many devices one API starts monitoring when all readers are addressed.
        /// </summary>
        public static readonly int PARALLEL_READERS_BUSINESS = 10;
        public static readonly int PARALLEL_READERS_PUBLIC = 2;

        [STAThread]
        static void Main()
        {
            logger.Info("Starting NFC21 Reader.");

            String[] args = Environment.GetCommandLineArgs();
            bool noSplash = false;

            Properties.Settings.Default.activeReader = "";
            foreach (string arg in args)
            {
                // A case-sensitive substring test, so "--noSplash" also matches.
                // GetCommandLineArgs puts the program path first, and that element is tested too.
                if (arg.Contains("noSplash")) noSplash = true;
            }

            // Any exception from Exit is swallowed, so the handler never throws during logoff or
            // shutdown.
            SystemEvents.SessionEnding += delegate
            {
                try
                {
                    logger.Info("Session shutdown or system logof, closing application.");
                    System.Windows.Forms.Application.Exit();
                }
                catch
                {
                }
            };

            bool isNewInstance;

            // The mutex is named after the product and owned by its creator, so isNewInstance is
            // false when another process already holds it. The static field keeps it referenced
            // for the life of the process.
            mutex = new Mutex(true, System.Windows.Forms.Application.ProductName, out isNewInstance);

            if (isNewInstance)
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                if (!noSplash)
                {
                    try
                    {
                        StartScreen startScreen = new StartScreen();
                        startScreen.Show();
                    }
                    catch (System.ObjectDisposedException)
                    {
                        logger.Debug("Splashscreen disposed");
                    }
                }

                // Application.Run with no form runs until Application.Exit; the using block then
                // disposes the tray icon.
                using (var trayIcon = new TrayIconClass())
                {
                    trayIcon.Display();
                    System.Windows.Forms.Application.Run();
                }
            }
            else
            {
                MessageBox.Show(Properties.Resources.app_alreadystarted);
                logger.Error("Application was alrady running.");
            }
        }
    }
}
