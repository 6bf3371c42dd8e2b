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
            var psi = new ProcessStartInfo
            {
                FileName = tag.data,
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        public string ID()
        {
            return "TRIGGER-BROWSER";
        }
    }
}
