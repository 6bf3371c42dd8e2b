/*
 * Gives each test a unique temp root with a work folder and a readers folder, and points the
 * current directory and NFC_READERS_DIR at them. It also empties the static reader lists; Dispose
 * restores the directory, clears the variable and deletes the tree. Because this changes
 * process-wide state, the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using de.talnolio.reader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Reader.Tests
{
    /// <summary>
    /// A fresh folder of stand-in readers (NFC_READERS_DIR) and a fresh working folder for
    /// tag-presence.txt; the tray's static reader lists start empty.
    /// </summary>
    public abstract class ReaderFolders : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own root; "N" formats the
        /// GUID as 32 hex digits without hyphens.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDirectory = Environment.CurrentDirectory;

        protected ReaderFolders()
        {
            Directory.CreateDirectory(Path.Combine(Root, "work"));
            Environment.CurrentDirectory = Path.Combine(Root, "work");
            // The readers folder itself is created only by AddReader, so a test with no readers
            // sees a missing folder and an empty reader list.
            Environment.SetEnvironmentVariable("NFC_READERS_DIR", Path.Combine(Root, "readers"));
            AvailableReader.availableUfrReader.Clear();
            AvailableReader.availablePcscReader.Clear();
        }

        protected string AddReader(string kind, string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, "readers", kind, name)).FullName;
        }

        protected static ToolStripItem Item(ContextMenuStrip menu, string text)
        {
            // Single throws if no item, or more than one item, has this text.
            return menu.Items.Cast<ToolStripItem>().Single(item => item.Text == text);
        }

        protected static string Presence()
        {
            // The relative path resolves against the working folder that the constructor made
            // current.
            return File.Exists("tag-presence.txt") ? File.ReadAllText("tag-presence.txt").Trim() : null;
        }

        /// <summary>Waits up to five seconds for tag-presence.txt to say what is expected.</summary>
        protected static string WaitForPresence(string expected)
        {
            // 100 tries of 50 ms give the five seconds; on timeout the current value is still
            // returned, so the assertion shows what was there.
            for (int i = 0; i < 100 && Presence() != expected; i++)
            {
                Thread.Sleep(50);
            }
            return Presence();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            // Setting the variable to null removes it from the process environment.
            Environment.SetEnvironmentVariable("NFC_READERS_DIR", null);
            Directory.Delete(Root, true);
        }
    }
}
