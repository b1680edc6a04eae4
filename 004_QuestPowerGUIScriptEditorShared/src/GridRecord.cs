namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// A named value shown as one row of the object grid.
    /// </summary>
    public class GridRecord
    {
        private readonly string m_Name;
        private readonly object m_Value;

        public GridRecord(string name, object value)
        {
            m_Name = name;
            m_Value = value;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public object Value
        {
            get { return m_Value; }
        }
    }
}
