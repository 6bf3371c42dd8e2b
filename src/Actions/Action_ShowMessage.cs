/*
 * Shows a tag's data in a modal information dialog with one OK button; Execute blocks until the
 * user closes it.
 */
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
            MessageBox.Show(tag.data, Properties.Resources.action_showmessage_dialogtitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public string ID()
        {
            return "MESSAGE";
        }
    }
}
