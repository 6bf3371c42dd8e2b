/*
 * Provides an action whose Execute does nothing, registered under the ID NO_ACTION.
 */
namespace de.talnolio.reader.Actions
{
    class Action_Nothing : IAction
    {
        public string Description()
        {
            return Properties.Resources.action_nothing_desc;
        }

        public void Execute(ExecuteableTag tag)
        {
            
        }

        public string ID()
        {
            return "NO_ACTION";
        }
    }
}
