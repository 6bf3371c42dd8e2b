/*
 * Two tests of ContextMenus.Create. With two PC/SC folders and one uFR folder, it checks that only
 * UFR1 and PCSC A are registered and that the icon shows on. It also checks that only stop is
 * enabled, and that clicking stop switches the icon off, swaps the enabled items and leaves no
 * reader active. With no reader folders, the icon is neutral and only start is enabled.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using de.talnolio.reader;
using Xunit;
using Resources = de.talnolio.reader.Properties.Resources;

namespace Reader.Tests
{
    public class TrayStartTests : ReaderFolders
    {
        /// <summary>The placeholder icons differ only in colour.</summary>
        private static Color Colour(Icon icon)
        {
            // A single centre pixel tells the icons apart; this needs icons of at least 9 by 9
            // pixels.
            return icon.ToBitmap().GetPixel(8, 8);
        }

        [Fact]
        public void StartRegistersReadersUpToThePublicLimitAndMonitorsThem()
        {
            AddReader("pcsc", "PCSC A");
            // Ordinal order puts PCSC B after PCSC A, and the assertion below expects only PCSC A
            // registered.
            AddReader("pcsc", "PCSC B");
            AddReader("ufr", "UFR1");
            using (var ni = new NotifyIcon { Visible = true })
            {
                var menu = new ContextMenus().Create(ni);

                Assert.Equal(new[] { "UFR1" }, AvailableReader.availableUfrReader.Select(r => r.SerialNb));
                Assert.Equal(new[] { "PCSC A" }, AvailableReader.availablePcscReader.Select(r => r.SerialNb));
                Assert.Equal(Colour(Resources.icon_on), Colour(ni.Icon));
                Assert.False(Item(menu, Resources.app_startmonitoring).Enabled);
                Assert.True(Item(menu, Resources.app_stopmonitoring).Enabled);

                Item(menu, Resources.app_stopmonitoring).PerformClick();

                Assert.Equal(Colour(Resources.icon_off), Colour(ni.Icon));
                Assert.True(Item(menu, Resources.app_startmonitoring).Enabled);
                Assert.False(Item(menu, Resources.app_stopmonitoring).Enabled);
                // After stop, no reader in either list may remain active.
                Assert.All(AvailableReader.availableUfrReader.Concat(AvailableReader.availablePcscReader), r => Assert.False(r.IsActive));
            }
        }

        [Fact]
        public void StartWithoutReadersShowsTheNeutralIconAndOffersStart()
        {
            // No AddReader call here, so the readers folder is absent and both lists stay empty.
            using (var ni = new NotifyIcon { Visible = true })
            {
                var menu = new ContextMenus().Create(ni);

                Assert.Equal(Colour(Resources.icon_neutral), Colour(ni.Icon));
                Assert.True(Item(menu, Resources.app_startmonitoring).Enabled);
                Assert.False(Item(menu, Resources.app_stopmonitoring).Enabled);
            }
        }
    }
}
