using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Base;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    /// <summary>
    /// The action pane: a panel per group of the action part (actions, links, tools), each
    /// listing the items of the selected node and those of no node.
    /// </summary>
    public class ActionsCtrl : FlowLayoutPanel, IViewPart
    {
        public static readonly Guid ID_ACTIONS = new Guid("C8A1E2F0-4B6D-4E3A-9F17-2D5C8B0A6E11");
        public static readonly Guid ID_LINKS = new Guid("C8A1E2F0-4B6D-4E3A-9F17-2D5C8B0A6E12");
        public static readonly Guid ID_TOOLS = new Guid("C8A1E2F0-4B6D-4E3A-9F17-2D5C8B0A6E13");

        private readonly List<DropDownPanelCtrl> m_Panels = new List<DropDownPanelCtrl>();
        private EventHandler m_Handler;

        public ActionsCtrl()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
        }

        public IList<DropDownPanelCtrl> Panels
        {
            get { return m_Panels; }
        }

        /// <summary>
        /// A panel per group of the action part; a chosen item is handed to the handler.
        /// </summary>
        public void LoadPanels(IContainer actionPart, EventHandler handler)
        {
            m_Handler = handler;
            foreach (IItem item in actionPart.Items)
            {
                DropDownPanelCtrl panel = new DropDownPanelCtrl(item.Name);
                panel.Tag = item;
                m_Panels.Add(panel);
                Controls.Add(panel);
            }
        }

        public void ShowActions(string parentId)
        {
            foreach (DropDownPanelCtrl panel in m_Panels)
            {
                IContainer group = (IContainer)panel.Tag;
                List<ExecutableAction> actions = new List<ExecutableAction>();
                foreach (IItem item in group.Items)
                {
                    if (string.IsNullOrEmpty(item.ParentID) || string.Equals(item.ParentID, parentId, StringComparison.OrdinalIgnoreCase))
                    {
                        actions.Add(new ExecutableAction(item.Name, m_Handler, item, EventArgs.Empty, group));
                    }
                }
                panel.SetActions(actions);
            }
        }
    }
}
