/*
 * Stacks a bold caption button over a column of link labels; clicking the caption shows or hides
 * the column, and SetActions replaces the links with one per ExecutableAction, which runs that
 * action when clicked.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Base;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    /// <summary>
    /// A panel with a caption that folds its links in and out.
    /// </summary>
    public class DropDownPanelCtrl : FlowLayoutPanel
    {
        private readonly Button m_Caption = new Button();
        private readonly FlowLayoutPanel m_Links = new FlowLayoutPanel();

        public DropDownPanelCtrl(string caption)
        {
            AutoSize = true;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            m_Caption.Text = caption;
            m_Caption.Width = 165;
            m_Caption.Font = new Font(m_Caption.Font, FontStyle.Bold);
            m_Caption.Click += (s, e) => m_Links.Visible = !m_Links.Visible;
            m_Links.FlowDirection = FlowDirection.TopDown;
            m_Links.AutoSize = true;
            Controls.Add(m_Caption);
            Controls.Add(m_Links);
        }

        public void SetActions(IEnumerable<ExecutableAction> actions)
        {
            m_Links.Controls.Clear();
            foreach (ExecutableAction action in actions)
            {
                LinkLabel link = new LinkLabel();
                link.Text = action.Caption;
                link.AutoSize = true;
                link.Tag = action;
                // The handler reads the action back from the clicked link's Tag rather than from
                // the loop, so each link runs its own action; the Clear above drops the previous
                // node's links before the new ones are added.
                link.LinkClicked += (s, e) => ((ExecutableAction)((Control)s).Tag).DoAction();
                m_Links.Controls.Add(link);
            }
        }
    }
}
