/*
 * Splash form that closes itself about two seconds after it is activated, using a Windows Forms
 * timer whose Tick runs on the UI thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NLog;
using Application = System.Windows.Application;
using Timer = System.Windows.Forms.Timer;

namespace de.talnolio.reader
{
    public partial class StartScreen
    {
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();
        private readonly Timer timer = new Timer();

        public StartScreen()
        {
            InitializeComponent();
            timer.Tick += timer_Tick;
            new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;
                Thread.Sleep(50);
            }).Start();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Each activation restarts the countdown; the Tick handler stops the timer before
            // closing, so Close runs once.
            timer.Interval = 2000;
            timer.Start();
        }

        private void timer_Tick(object sender, System.EventArgs e)
        {
            timer.Stop();
            Close();
        }
    }
}
