using System;

namespace Quest.PowerGUI
{
    /// <summary>
    /// An item of the configuration: its identity, place in the tree and value.
    /// </summary>
    public interface IItem
    {
        Guid ID { get; set; }

        string ParentID { get; set; }

        string Name { get; set; }

        string Type { get; set; }

        string ReturnType { get; set; }

        string Predefined { get; set; }

        object Value { get; set; }
    }
}
