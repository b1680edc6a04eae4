namespace Quest.PowerGUI
{
    public static class CommandFactory
    {
        /// <summary>
        /// The name of the mutex that the running instance holds.
        /// </summary>
        public static readonly string AppID = "Local\\" + SettingsManager.APPLICATION_GUID;
    }
}
