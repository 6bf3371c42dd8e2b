/*
 * Defines the actions that can be applied to text read from a tag: copy it to the clipboard, open
 * it with the system default handler, or type it as keyboard input. Each action implements IAction
 * and receives an ExecuteableTag carrying the text and its MimeType. Each action also reports a
 * localized description and a fixed ID string that callers can use to pick it.
 */
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Clipboard = System.Windows.Clipboard;

namespace de.talnolio.reader
{
    /// <summary>
    /// Common contract for tag actions; ID returns a constant key per implementation, while
    /// Description returns localized resource text.
    /// </summary>
    public interface IAction {
        void Execute(ExecuteableTag tag);

        string Description();

        string ID();
    }

    /// <summary>
    /// Saves the Tag-Content to the Clipboard
    /// </summary>
    public class Action_Clipboard : IAction
    {
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();

        public void Execute(ExecuteableTag tag)
        {
            LOG.Debug("Saving tag content to clipboard");
            // Clipboard access needs a single-threaded apartment, so the text is set on a
            // dedicated STA thread. Join blocks the caller until the copy finishes, which lets
            // Execute be called from any thread.
            var thread = new System.Threading.Thread(() => Clipboard.SetText(tag.data));
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public string Description()
        {
            return Properties.Resources.action_clipboard_desc;
        }

        public string ID()
        {
            return "CLIPBOARD";
        }
    }

    /// <summary>
    /// Saves the tag-content to a temp-file and opens this file
    /// </summary>
    class Action_OpenWithDefault : IAction
    {
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();

        public string Description()
        {
            return Properties.Resources.action_opendefault_desc;
        }

        public void Execute(ExecuteableTag tag)
        {
            LOG.Debug("Saving tag to temp-file and open it");
            // The three MIME checks are independent ifs, so a type matching none of them does
            // nothing and logs nothing beyond the debug line.
            if (tag.mimeType.Equals(MimeType.VCARD))
            {
                // Tick count in the name gives each call its own file in the temp folder, so an
                // older card is not overwritten.
                string tempFileName = Path.GetTempPath() + "vcard-" + DateTime.Now.Ticks + ".vcf";
                string data = tag.data;
                // Appends a UTF-8 charset parameter to common vCard properties so the opening
                // program decodes non-ASCII text; for example FN:Name becomes
                // FN;CHARSET=utf-8:Name.
                data = data.Replace("FN:", "FN;CHARSET=utf-8:");
                // N: uses a multiline regex anchored at line start so only the N property line is
                // changed, not any other text containing N:.
                data = Regex.Replace(data, "^N:", "N;CHARSET=utf-8:", RegexOptions.Multiline);
                data = data.Replace("TITLE:", "TITLE;CHARSET=utf-8:");
                data = data.Replace("ORG:", "ORG;CHARSET=utf-8:");
                // Besides adding the charset, this reorders the address type to WORK;POSTAL, and
                // the next line does the same for HOME;POSTAL.
                data = data.Replace("ADR;POSTAL;WORK:", "ADR;WORK;POSTAL;CHARSET=utf-8:");
                data = data.Replace("ADR;POSTAL;HOME:", "ADR;HOME;POSTAL;CHARSET=utf-8:");
                data = data.Replace("NOTE:", "NOTE;CHARSET=utf-8:");
                data = data.Replace("ROLE:", "ROLE;CHARSET=utf-8:");
                SaveToTempFile(tempFileName, data);
                ProcessStartInfo sinfo = new ProcessStartInfo(tempFileName) {UseShellExecute = true};
                Process.Start(sinfo);
            }
            if (tag.mimeType.Equals(MimeType.TEXT))
            {
                string tempFileName = Path.GetTempPath() + "text-" + DateTime.Now.Ticks + ".txt";
                SaveToTempFile(tempFileName, tag.data);
                ProcessStartInfo sinfo = new ProcessStartInfo(tempFileName) {UseShellExecute = true};
                Process.Start(sinfo);
            }
            if (tag.mimeType.Equals(MimeType.URL))
            {
                if (!Uri.TryCreate(tag.data, UriKind.Absolute, out Uri uri) || uri.IsFile || uri.IsUnc)
                {
                    LOG.Warn("Tag content is not a URL that can be opened: {0}", tag.data);
                    return;
                }
                // AbsoluteUri is the parsed, escaped form, so the shell receives the normalized
                // address rather than the raw tag text.
                ProcessStartInfo sinfo = new ProcessStartInfo(uri.AbsoluteUri) {UseShellExecute = true};
                Process.Start(sinfo);
            }
        }

        public string ID()
        {
            return "DEFAULT";
        }

        /// <summary>
        /// Writes only when no file of that name exists, so an existing file is left untouched;
        /// WriteAllText with no encoding argument writes UTF-8 without a BOM.
        /// </summary>
        private void SaveToTempFile(string FileName, string Data)
        {
            LOG.Debug("Saving to {0}", FileName);
            if (!File.Exists(FileName))
            {
                File.WriteAllText(FileName, Data);
            }
        }
    }

    /// <summary>
    /// Writes the tag-content to the screen
    /// </summary>
    public class Action_Sendkeys : IAction
    {
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();

        public void Execute(ExecuteableTag tag)
        {
            // Characters that SendKeys treats as modifiers or groupings are wrapped in braces
            // below so they are typed literally; for example 50% (x) becomes 50{%} {(}x{)}.
            LOG.Debug("Sending tag-content as keyboard input.");
            //escape this string - maybe something in this string will be recognized as special sendkey operation
            string tagdataEscaped = Regex.Replace(tag.data, @"[+^%~(){}]", "{$0}");

            // The optional {enter} is appended after escaping so it stays a real Enter key press.
            // SendWait blocks until the keys have been processed.
            if (Properties.Settings.Default.enterAfterWriting)
            {
                SendKeys.SendWait(tagdataEscaped + "{enter}");
            }
            else
            {
                SendKeys.SendWait(tagdataEscaped);
            }
        }

        public string Description()
        {
            return Properties.Resources.action_sendkeys_desc;
        }

        public string ID()
        {
            return "KEYBOARD";
        }
    }

    /// <summary>
    /// Plain carrier for one tag's decoded text and its MimeType, filled by the caller before it is
    /// passed to an action. Neither field is checked for null by the actions.
    /// </summary>
    public class ExecuteableTag
    {
        public string data;
        public MimeType mimeType;

        public ExecuteableTag()
        {
        }
    }
}
