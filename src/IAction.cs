namespace de.talnolio.reader
{
    public interface IAction
    {
        string ID();
        string Description();
        void Execute(ExecuteableTag tag);
    }
}
