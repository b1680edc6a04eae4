/*
 * Builds an action pane that owns three fixed groups: actions, links and common tools. When
 * UpdatePane runs, it walks the drop-down panels of the pane's view part. It reads each panel's
 * Tag as a container and, matching on the container's ID, hands it to the UpdateGroup of the
 * corresponding group.
 */
using Quest.PowerGUI.UI.WinForm.Controls;

namespace Quest.PowerGUI.Scripting
{
    public class ActionGroup : PaneGroup
    {
        internal ActionGroup()
        { }

        internal override void UpdateGroup(IContainer cont)
        {
        }
    }

    public class ActionPane : ApplicationPane
    {
        LinksGroup m_Links;
        ActionGroup m_Actions;
        CommonGroup m_Common;

        /// <summary>
        /// The three groups are created once here, so each property returns the same instance for
        /// the pane's lifetime.
        /// </summary>
        internal ActionPane(IViewPart main)
            : base(main, SettingsManager.ID_ACTIONPART)
        {
            m_Links = new LinksGroup();
            m_Actions = new ActionGroup();
            m_Common = new CommonGroup();
        }

        public LinksGroup Links
        {
            get
            {
                return m_Links;
            }
        }

        public ActionGroup Actions
        {
            get
            {
                return m_Actions;
            }
        }

        public CommonGroup Commons
        {
            get
            {
                return m_Common;
            }
        }

        internal void UpdatePane()
        {
            IContainer cont;

            // Every panel's Tag must hold an IContainer, or the cast throws. Panels whose ID
            // matches none of the three constants are skipped.
            foreach (DropDownPanelCtrl ctrl in Ctrl.Panels)
            {
                cont = (IContainer)ctrl.Tag;

                if (cont.ID == ActionsCtrl.ID_ACTIONS)
                {
                    Actions.UpdateGroup(cont);
                }
                else if (cont.ID == ActionsCtrl.ID_LINKS)
                {
                    Links.UpdateGroup(cont);
                }
                else if (cont.ID == ActionsCtrl.ID_TOOLS)
                {
                    Commons.UpdateGroup(cont);
                }
            }
        }

        /// <summary>
        /// Casts ViewPart on every access, so UpdatePane throws InvalidCastException if the view
        /// part is not an ActionsCtrl.
        /// </summary>
        ActionsCtrl Ctrl
        {
            get
            {
                return (ActionsCtrl)ViewPart;
            }
        }
    }

    public class CommonGroup : PaneGroup
    {
        internal CommonGroup()
        { }

        internal override void UpdateGroup(IContainer cont)
        {
        }
    }
}
