/*
 * Drives the tray menu against the folder readers that ReaderFolders sets up and watches
 * tag-presence.txt in the working folder. The first test lays an empty tag file on a PC/SC reader,
 * then removes it, and waits for the presence file to show the UID and then "none". The second
 * unchecks the first uFR reader, restarts uFR monitoring through the private monitor, and checks
 * that only the second reader's tag is seen. The third calls CheckIfUrlValid directly.
 */
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using de.talnolio.reader;
using Xunit;
using Resources = de.talnolio.reader.Properties.Resources;

namespace Reader.Tests
{
    /// <summary>
    /// Tags laid on stand-in readers reach MonitorSingleton as the tray menu joins it. The tags are
    /// empty and Read UID is off: a tag with content would open WPF's MessageBox path, which Mono
    /// cannot compile.
    /// </summary>
    public class MonitoringTests : ReaderFolders
    {
        [Fact]
        public void TagPresenceFollowsTheTagOnAMonitoredReader()
        {
            string reader = AddReader("pcsc", "PCSC A");
            using (var ni = new NotifyIcon { Visible = true })
            {
                // Create alone starts monitoring the registered readers; no start click is needed
                // before a tag is laid.
                var menu = new ContextMenus().Create(ni);

                // The file name without .ndef, here 04A1B2C3, is the UID the presence file is
                // expected to show.
                File.WriteAllBytes(Path.Combine(reader, "04A1B2C3.ndef"), new byte[0]);
                Assert.Equal("04A1B2C3", WaitForPresence("04A1B2C3"));

                File.Delete(Path.Combine(reader, "04A1B2C3.ndef"));
                Assert.Equal("none", WaitForPresence("none"));

                Item(menu, Resources.app_stopmonitoring).PerformClick();
            }
        }

        [Fact]
        public void UncheckedUfrReaderIsNoLongerWatchedAfterTheDevicesRestart()
        {
            string first = AddReader("ufr", "UFR1");
            string second = AddReader("ufr", "UFR2");
            using (var ni = new NotifyIcon { Visible = true })
            {
                var contextMenus = new ContextMenus();
                var menu = contextMenus.Create(ni);
                // Reflection ties this test to the private field's name "monitor" and its type, so
                // renaming either breaks it here.
                var monitor = (MonitorSingleton)typeof(ContextMenus).GetField("monitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(contextMenus);

                AvailableReader.availableUfrReader[0].IsChecked = false;
                // Unchecking alone changes nothing until uFR monitoring is stopped and started
                // again.
                monitor.StopMonitoringUfr(false);
                monitor.StartMonitoringUfr(false);

                File.WriteAllBytes(Path.Combine(first, "11111111.ndef"), new byte[0]);
                Thread.Sleep(500);
                // Null means tag-presence.txt was never written, since no tag has been seen in
                // this fresh working folder.
                Assert.Null(Presence());
                Assert.False(AvailableReader.availableUfrReader[0].IsActive);

                File.WriteAllBytes(Path.Combine(second, "22222222.ndef"), new byte[0]);
                Assert.Equal("22222222", WaitForPresence("22222222"));

                Item(menu, Resources.app_stopmonitoring).PerformClick();
            }
        }

        [Fact]
        public void UrlIsValidWithAKnownPrefixOrAnotherSchemeOnly()
        {
            var monitor = new MonitorSingleton();

            Assert.True(monitor.CheckIfUrlValid("https://www.example.org/page"));
            // A scheme outside the known prefixes still counts as valid; plain text with no scheme
            // does not.
            Assert.True(monitor.CheckIfUrlValid("geo:52.52,13.40"));
            Assert.False(monitor.CheckIfUrlValid("just some text"));
        }
    }
}
