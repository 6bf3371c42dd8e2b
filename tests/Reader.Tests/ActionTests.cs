/*
 * Two tests of tag actions. The first runs the open-with-default action on a vCard tag and finds
 * the .vcf file it wrote by comparing the temp folder before and after. It expects CHARSET=utf-8
 * added to the N and FN lines only. The second writes a shell script that touches a marker file
 * and passes the script's path as a text tag to the browser action. It then checks that the marker
 * never appears.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using de.talnolio.reader.Actions;
using de.talnolio.reader;
using Xunit;

namespace Reader.Tests
{
    public class ActionTests
    {
        [Fact]
        public void OpenWithDefaultMarksOnlyTheNamePropertiesOfAVCardAsUtf8()
        {
            // The snapshot lets Single below pick out only this run's file, but a second new
            // vcard-*.vcf appearing meanwhile would make Single throw.
            var before = Directory.GetFiles(Path.GetTempPath(), "vcard-*.vcf");
            var tag = new ExecuteableTag
            {
                mimeType = MimeType.VCARD,
                data = "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Müller;Jürgen\r\nFN:Jürgen Müller\r\nEND:VCARD\r\n"
            };

            try
            {
                new Action_OpenWithDefault().Execute(tag);
            }
            catch (Win32Exception)
            {
                // No program here opens a .vcf; the file is written before that.
            }

            string written = Directory.GetFiles(Path.GetTempPath(), "vcard-*.vcf").Except(before).Single();
            string card = File.ReadAllText(written);
            File.Delete(written);
            Assert.Equal("BEGIN:VCARD\r\nVERSION:3.0\r\nN;CHARSET=utf-8:Müller;Jürgen\r\nFN;CHARSET=utf-8:Jürgen Müller\r\nEND:VCARD\r\n", card);
        }

        [Fact]
        public void TriggerBrowserDoesNotStartAProgramThatATagNames()
        {
            string marker = Path.Combine(Path.GetTempPath(), "tag-program-ran");
            string program = marker + ".sh";
            // Removed first so that a marker left by an earlier run cannot fail the final
            // assertion.
            File.Delete(marker);
            File.WriteAllText(program, "#!/bin/sh\ntouch '" + marker + "'\n");
            // Relies on chmod and /bin/sh, so this test needs a Unix-like host.
            Process.Start("chmod", "+x " + program).WaitForExit();

            new Action_TriggerBrowser().Execute(new ExecuteableTag { mimeType = MimeType.TEXT, data = program });

            // Gives any process that was started one second to create the marker before the check.
            Thread.Sleep(1000);
            File.Delete(program);
            Assert.False(File.Exists(marker));
        }
    }
}
