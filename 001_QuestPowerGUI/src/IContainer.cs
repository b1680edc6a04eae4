using System.Collections.Generic;

namespace Quest.PowerGUI
{
    /// <summary>
    /// An item of the configuration that holds other items.
    /// </summary>
    public interface IContainer : IItem
    {
        IList<IItem> Items { get; }
    }
}
