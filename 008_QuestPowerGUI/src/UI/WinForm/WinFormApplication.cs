using Quest.PowerGUI.Scripting;

namespace Quest.PowerGUI.UI.WinForm
{
    /// <summary>
    /// The program in its Windows Forms host: the main window and its action pane.
    /// </summary>
    public class WinFormApplication : Scripting.Application
    {
        private readonly ActionPane m_ActionPane;

        public WinFormApplication(IViewPart mainHost)
            : base(mainHost)
        {
            m_ActionPane = new ActionPane(((MainForm)mainHost).ActionsCtrl);
            m_ActionPane.UpdatePane();
        }

        public ActionPane ActionPane
        {
            get { return m_ActionPane; }
        }
    }
}
