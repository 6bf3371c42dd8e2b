using System.Windows;
using System.Windows.Interop;

namespace de.talnolio.reader.Actions
{
    class Action_ShowMessage : IAction
    {
        public string Description()
        {
            return Properties.Resources.action_showmessage_desc;
        }

        public void Execute(ExecuteableTag tag)
        {
            MessageBox.Show(Properties.Resources.action_showmessage_dialogtitle, tag.data, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public string ID()
        {
            return "MESSAGE";
        }
    }
}
