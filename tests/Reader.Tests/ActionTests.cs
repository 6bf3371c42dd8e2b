using System.ComponentModel;
using System.IO;
using System.Linq;
using de.talnolio.reader;
using Xunit;

namespace Reader.Tests
{
    public class ActionTests
    {
        [Fact]
        public void OpenWithDefaultMarksOnlyTheNamePropertiesOfAVCardAsUtf8()
        {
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
    }
}
