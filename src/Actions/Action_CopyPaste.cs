/*
 * Pastes a tag's data into the focused window by putting it on the clipboard and sending Ctrl+V,
 * all inside a dedicated thread that Execute waits for.
 */
using System;
using System.Resources;
using NLog;
using System.Windows;
using NLog.Config;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace de.talnolio.reader.Actions
{
    class Action_CopyPaste : IAction
    {
        private static readonly NLog.Logger LOG = NLog.LogManager.GetCurrentClassLogger();
    
        public string Description()
        {
            return Properties.Resources.action_copy_paste;
        }

        public void Execute(ExecuteableTag tag)
        {
            LOG.Debug("Sending tag-content as copy/paste input.");
            Thread t = new Thread(() =>
            {
                // do your work with clipboard here
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetText(tag.data);
                System.Windows.Forms.SendKeys.SendWait("^v");
            });

            // The clipboard calls need a single-threaded apartment, which must be set before
            // Start; Join makes Execute return only after the keystroke was sent.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
        }

        public string ID()
        {
            return "COPY_PASTE";
        }
    }
}
