using System;
using System.Diagnostics;

namespace de.talnolio.reader.Actions
{
    class Action_TriggerBrowser : IAction
    {
        public string Description()
        {
            return Properties.Resources.action_triggerbrowser_desc;
        }

        public void Execute(ExecuteableTag tag)
        {
            // Like the default action, only an absolute URI that is no file or UNC path is opened.
            if (!Uri.TryCreate(tag.data, UriKind.Absolute, out Uri uri) || uri.IsFile || uri.IsUnc)
            {
                // Relative, malformed, file or UNC input is dropped without notice.
                return;
            }
            var psi = new ProcessStartInfo
            {
                FileName = uri.AbsoluteUri,
                UseShellExecute = true
            };
            // Shell execution opens the URI with the default handler for its scheme, such as the
            // browser for http.
            Process.Start(psi);
        }

        public string ID()
        {
            return "TRIGGER-BROWSER";
        }
    }
}
