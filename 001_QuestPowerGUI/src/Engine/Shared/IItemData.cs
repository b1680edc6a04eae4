namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// An item payload that can be read and written as text.
    /// </summary>
    public interface IItemData
    {
        string GetDataAsString();

        void SetDataAsString(string data);
    }
}
