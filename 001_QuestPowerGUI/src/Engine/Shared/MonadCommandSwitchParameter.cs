using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Special container, used to contain PowerShell switch parameters.
    /// This class is convinient for some parameter list manipulations,
    /// because switch parameter can't be set to value.
    /// This class is inherited from MonadCommandParameter:
    /// MonadCommandParameter allow to parameter parameter [and] parameter value,
    /// MonadCommandSwitchParameter allow parameter parameter [and] switch on / switch off.
    /// 
    /// Use Enabled property, and whole parameter string will be generated automatically.
    /// </summary>
    [Serializable]
    public sealed class MonadCommandSwitchParameter : MonadCommandParameter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonadCommandSwitchParameter"/> class.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="val">Parameter value (if true - parameter is specified and will be added to command line, if false - will not be added).</param>
        public MonadCommandSwitchParameter(string name, bool val) :
            base(name, val.ToString())
        {
        }

        /// <summary>
        /// When disabled, the parameter yields an empty string, so GetParameters drops it from the
        /// command line. When enabled, it yields only " -Name " with no value.
        /// </summary>
        public override string ToString()
        {
            if (!Enabled)
            {
                return string.Empty;
            }

            return string.Format(" -{0} ", Name);
        }

        /// <summary>
        /// If switch is enabled - parameter will be added to command line, if not, - will not be added.
        /// </summary>
        public bool Enabled
        {
            get 
            {
                // Value holds bool.ToString(), that is "True" or "False". Any other text set
                // through the inherited setter makes Boolean.Parse throw FormatException.
                return Boolean.Parse(Value);
            }
        }
    }
}
