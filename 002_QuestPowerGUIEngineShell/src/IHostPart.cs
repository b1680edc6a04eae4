namespace Quest.PowerGUI
{
    /// <summary>
    /// A part of the program (the shell, a window) that is set going with the settings, talks to
    /// the other parts through its dispatcher and is shut down on close.
    /// </summary>
    public interface IHostPart
    {
        void Initialize(SettingsManager settings);

        void Shutdown();

        MessageDispatcher Dispatcher { get; }
    }
}
