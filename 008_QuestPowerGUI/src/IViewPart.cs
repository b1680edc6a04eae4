namespace Quest.PowerGUI
{
    /// <summary>
    /// A view of the program: a window or a pane that can be shown and hidden.
    /// </summary>
    public interface IViewPart
    {
        void Show();

        void Hide();
    }
}
