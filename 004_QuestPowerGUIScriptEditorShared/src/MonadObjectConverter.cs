using System.ComponentModel;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// Lets a property grid expand an object into its properties.
    /// </summary>
    public class MonadObjectConverter : ExpandableObjectConverter
    {
    }
}
