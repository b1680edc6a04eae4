/*
 * Runs the main window: IHostPart.Initialize creates the message dispatcher and the shell, loads
 * the dialog settings, fills the tree from the navigation part and the action pane from the action
 * part. Selecting a tree node joins the scripts of it and its ancestors and sends them to the
 * shell through the dispatcher, and ProcessMessage puts the engine's answer into the grid or the
 * status bar. Action links send the selected rows' objects back with the node's script. The
 * shell's host requests come in through HostCallback and are answered on the window's thread with
 * dialogs built by Ask and AskFields. Initialize must run before any node is selected, since
 * RunNode and OnAction send through the dispatcher it creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Commands;
using Quest.PowerGUI.Engine.Shell.Host;
using Quest.PowerGUI.UI.WinForm.Controls;
using Quest.PowerGUI.UI.WinForm.Properties;

namespace Quest.PowerGUI.UI.WinForm
{
    /// <summary>
    /// The main window: the navigation tree, the grid of the selected node's results, the
    /// script's output, and the action pane. It runs node scripts and actions through the shell
    /// and answers the shell's host in dialogs.
    /// </summary>
    public class MainForm : Form, IViewPart, IHostPart
    {
        // The keys of the shell's messages.
        internal const string ScriptKey = "script_d932691f-e52d-4b18-82da-e9eef79aadf1";
        internal const string InputKey = "input_72dcfbbe-152c-4913-b337-996f7f227f24";
        internal const string PropertiesKey = "properties_e2026c5f-265d-4e7f-a102-7a765fa2bb21";
        internal const string ActionKey = "action_442204e4-86b3-4caf-ab70-337829788360";
        internal const string SortingKey = "sorting_19e37dd6-7a83-4778-9b02-acaeb3c1786b";
        internal const string FormattedKey = "formatted_c0060c3f-52a1-436f-b4b0-9cfb7c326505";
        internal const string ErrorKey = "error_9cfd4bef-a1e3-4b6d-90b9-0deabc6bd9aa";

        /// <summary>
        /// Names of the child items that hold a node's filters, properties, sorting and sub-items;
        /// AddNodes skips items with these names so they never show up as tree nodes.
        /// </summary>
        private static readonly string[] s_NodeParts =
        {
            NodeScriptItem.FiltersName, NodeScriptItem.PropertiesName, NodeScriptItem.SortingName, NodeScriptItem.SubItemsName
        };

        private readonly TreeView m_Tree = new TreeView();
        private readonly DataGridView m_Grid = new DataGridView();
        private readonly TextBox m_Output = new TextBox();
        private readonly ActionsCtrl m_Actions = new ActionsCtrl();
        private readonly ToolStripStatusLabel m_Status = new ToolStripStatusLabel();
        private readonly DialogSettings m_Dialogs = new DialogSettings();
        private SettingsManager m_Settings;
        private MonadShell m_Shell;
        private MessageDispatcher m_Dispatcher;

        public MainForm()
        {
            Text = "PowerGUI";
            Icon = Resources.mainicon;
            Size = new Size(900, 600);
            m_Tree.Dock = DockStyle.Fill;
            m_Tree.HideSelection = false;
            m_Tree.AfterSelect += (s, e) => RunNode();
            m_Grid.Dock = DockStyle.Fill;
            m_Grid.ReadOnly = true;
            m_Grid.AllowUserToAddRows = false;
            m_Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_Output.Dock = DockStyle.Bottom;
            m_Output.Multiline = true;
            m_Output.ReadOnly = true;
            m_Output.ScrollBars = ScrollBars.Vertical;
            m_Output.Height = 100;
            m_Actions.Dock = DockStyle.Right;
            m_Actions.Width = 180;
            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(m_Tree);
            split.Panel2.Controls.Add(m_Grid);
            split.Panel2.Controls.Add(m_Output);
            StatusStrip status = new StatusStrip();
            status.Items.Add(m_Status);
            Controls.Add(split);
            Controls.Add(m_Actions);
            Controls.Add(status);
        }

        public ActionsCtrl ActionsCtrl
        {
            get { return m_Actions; }
        }

        #region IViewPart, IHostPart

        /// <summary>
        /// Runs the window until it is closed.
        /// </summary>
        void IViewPart.Show()
        {
            System.Windows.Forms.Application.Run(this);
        }

        void IHostPart.Initialize(SettingsManager settings)
        {
            m_Settings = settings;
            // The dispatcher is given this window, ProcessMessage as its handler and a FormContext
            // over this window; it exists before the shell is created and initialized.
            m_Dispatcher = new MessageDispatcher(this, ProcessMessage, new FormContext(this));
            m_Shell = new MonadShell(HostCallback);
            ((IHostPart)m_Shell).Initialize(settings);
            m_Dialogs.Load(settings);
            // The dialog settings must be loaded first, since the main window's stored settings
            // come from their MainFormItem.
            WinFormUtils.ApplyFormItemSettings(m_Dialogs.MainFormItem, this);
            // The navigation part is deserialized into a NodeScriptItem whose items become the
            // root tree nodes.
            AddNodes(m_Tree.Nodes, settings.Deserialize<NodeScriptItem>(settings[SettingsManager.ID_NAVIGATIONPART]).Items);
            m_Tree.ExpandAll();
            // OnAction treats its sender as the chosen action item and finds its group among the
            // panels loaded here.
            m_Actions.LoadPanels(settings.Deserialize<ScriptContainer>(settings[SettingsManager.ID_ACTIONPART]), OnAction);
        }

        void IHostPart.Shutdown()
        {
            // The dialog settings, including what OnFormClosing stored for the main window, are
            // written while m_Settings is still set; the shell is shut down before the dispatcher
            // is disposed.
            m_Dialogs.Save(m_Settings);
            ((IHostPart)m_Shell).Shutdown();
            m_Dispatcher.Dispose();
        }

        MessageDispatcher IHostPart.Dispatcher
        {
            get { return m_Dispatcher; }
        }

        #endregion

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // HideCurrent does nothing when no splash view is showing.
            SplashScreen.HideCurrent();
            Activate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stores the window's own settings in MainFormItem so that Shutdown's m_Dialogs.Save
            // writes them.
            WinFormUtils.SaveFormItemSettings(m_Dialogs.MainFormItem, this);
            base.OnFormClosing(e);
        }

        #region Nodes and actions

        private static void AddNodes(TreeNodeCollection nodes, IEnumerable<IItem> items)
        {
            foreach (IItem item in items)
            {
                NodeScriptItem node = item as NodeScriptItem;
                // Items that are not NodeScriptItems are skipped along with their children.
                if (node != null && Array.IndexOf(s_NodeParts, node.Name) < 0)
                {
                    TreeNode tn = nodes.Add(node.Name);
                    tn.Tag = node;
                    AddNodes(tn.Nodes, node.Items);
                }
            }
        }

        /// <summary>
        /// The scripts of the selected node and its ancestors, outermost first: each node works
        /// on the output of the one above it.
        /// </summary>
        private static List<NodeScriptItem> Chain(TreeNode tn)
        {
            List<NodeScriptItem> chain = new List<NodeScriptItem>();
            // Walks from the selected node up to the root; Insert(0) keeps the outermost first,
            // and nodes without a script are left out. With root A (script), child B (null Value)
            // and grandchild C (script), selecting C gives [A, C].
            for (; tn != null; tn = tn.Parent)
            {
                // The cast holds because AddNodes tags every tree node with its NodeScriptItem.
                NodeScriptItem node = (NodeScriptItem)tn.Tag;
                if (node.Value != null)
                {
                    chain.Insert(0, node);
                }
            }
            return chain;
        }

        private void RunNode()
        {
            NodeScriptItem node = (NodeScriptItem)m_Tree.SelectedNode.Tag;
            // The action pane lists the items whose ParentID matches this node's ID, plus those
            // with no parent.
            m_Actions.ShowActions(((IItem)node).ID.ToString());
            List<NodeScriptItem> chain = Chain(m_Tree.SelectedNode);
            // Cleared first, so a node with no script in its chain shows an empty grid instead of
            // the previous node's results.
            m_Grid.DataSource = null;
            if (chain.Count > 0)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data[ScriptKey] = ScriptBuilder.BuildScript(chain);
                data[PropertiesKey] = node.Properties;
                data[SortingKey] = node.SortCommand;
                data[FormattedKey] = true;
                m_Dispatcher.SendMessage(new HostPartEventArgs(data));
            }
        }

        /// <summary>
        /// A link selects its node; a tool runs on its own; an action runs over the selected rows.
        /// </summary>
        private void OnAction(object sender, EventArgs e)
        {
            IItem item = (IItem)sender;
            IContainer group = null;
            foreach (DropDownPanelCtrl panel in m_Actions.Panels)
            {
                // Finds the panel whose group holds the chosen item; if several hold it, the last
                // one wins.
                if (((IContainer)panel.Tag).Items.Contains(item)) group = (IContainer)panel.Tag;
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (group.ID == ActionsCtrl.ID_LINKS)
            {
                // A link's value is a node ID; setting SelectedNode raises AfterSelect, which runs
                // that node through RunNode.
                m_Tree.SelectedNode = FindNode(m_Tree.Nodes, (string)item.Value);
                return;
            }
            if (group.ID == ActionsCtrl.ID_TOOLS)
            {
                // A tool's value is a whole script, sent without the node chain or any input.
                data[ScriptKey] = item.Value;
            }
            else
            {
                DataTable table = m_Grid.DataSource as DataTable;
                List<MonadObject> input = new List<MonadObject>();
                foreach (DataGridViewRow row in m_Grid.SelectedRows)
                {
                    // Maps each selected grid row back to its object by its index in the table's
                    // rows; this relies on the list stored under MonadObjectsKey holding one
                    // object per row in the same order.
                    DataRow r = ((DataRowView)row.DataBoundItem).Row;
                    input.Add(((IList<MonadObject>)table.ExtendedProperties[MonadShell.MonadObjectsKey])[table.Rows.IndexOf(r)]);
                }
                // With no rows selected nothing is sent and the status bar tells the user.
                if (input.Count == 0)
                {
                    m_Status.Text = "Select the items to run the action on.";
                    return;
                }
                // An action is sent with the selected node's chain script, the selected objects as
                // input and the action's own script.
                data[ScriptKey] = ScriptBuilder.BuildScript(Chain(m_Tree.SelectedNode));
                data[InputKey] = input;
                data[ActionKey] = item.Value;
            }
            m_Dispatcher.SendMessage(new HostPartEventArgs(data));
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, string id)
        {
            foreach (TreeNode tn in nodes)
            {
                // Depth first, comparing ID strings case-insensitively; the first match is
                // returned, null when none matches.
                TreeNode found = string.Equals(((IItem)tn.Tag).ID.ToString(), id, StringComparison.OrdinalIgnoreCase) ? tn : FindNode(tn.Nodes, id);
                if (found != null) return found;
            }
            return null;
        }

        private void ProcessMessage(IHostPart sender, HostPartEventArgs e)
        {
            EnginePartEventArgs msg = e as EnginePartEventArgs;
            // Only engine messages are handled; any other message is ignored.
            if (msg == null) return;
            Exception error = msg.GetData<Exception>(ErrorKey);
            // A completed run shows its result table even if an error is also attached; otherwise
            // an error goes to the output box and the status bar, and a plain status is shown by
            // name.
            if (msg.Status == EngineStatusEnum.Completed)
            {
                DataTable table = msg.GetData<DataTable>(MonadCommandInvoker.ResultKey);
                m_Grid.DataSource = table;
                m_Status.Text = string.Format("{0} item(s)", table.Rows.Count);
            }
            else if (error != null)
            {
                WriteOutput(error.Message);
                m_Status.Text = msg.Status + ": " + error.Message;
            }
            else
            {
                m_Status.Text = msg.Status.ToString();
            }
        }

        #endregion

        #region Host

        /// <summary>
        /// Called on the shell's thread: the answer is given on the window's thread. The profiles
        /// run on the window's thread before it has a handle, and are answered at once.
        /// </summary>
        private void HostCallback(HostCallbackParameter p)
        {
            // Invoke blocks the shell's thread until Answer returns, so any result set on p is
            // ready when the callback comes back.
            if (InvokeRequired) Invoke(new Action<HostCallbackParameter>(Answer), p);
            else Answer(p);
        }

        private void Answer(HostCallbackParameter p)
        {
            switch (p.Type)
            {
                case HostCallbackParameterTypeEnum.Write:
                    HostWriteParameter write = (HostWriteParameter)p;
                    m_Output.AppendText(write.Text);
                    // Write and WriteLine differ only in the newline appended after the text.
                    if (write.WriteType == HostWriteTypeEnum.WriteLine) m_Output.AppendText(Environment.NewLine);
                    break;
                case HostCallbackParameterTypeEnum.Promt:
                    HostPromptParameter prompt = (HostPromptParameter)p;
                    prompt.Result = AskFields(prompt.Caption, prompt.Message, prompt.Descriptions);
                    break;
                case HostCallbackParameterTypeEnum.PromtForChoice:
                    HostPromptForChoiceParameter choice = (HostPromptForChoiceParameter)p;
                    List<string> labels = new List<string>();
                    // The ampersands marking access keys are removed from the labels; the chosen
                    // button's index is the result, or -1 when the dialog is closed.
                    foreach (ChoiceDescription c in choice.Choices) labels.Add(c.Label.Replace("&", ""));
                    choice.Result = Ask(choice.Caption, choice.Message, null, labels.ToArray());
                    break;
                case HostCallbackParameterTypeEnum.ReadAsSecureString:
                    // A secure read is asked as a single unnamed field, so its answer is keyed by
                    // the empty string; a cancel gives null.
                    FieldDescription field = new FieldDescription(string.Empty);
                    field.SetParameterType(typeof(SecureString));
                    Dictionary<string, PSObject> answer = AskFields(null, null, new Collection<FieldDescription> { field });
                    ((HostReadAsSecureStringParameter)p).Data = answer == null ? null : (SecureString)answer[string.Empty].BaseObject;
                    break;
            }
        }

        private void WriteOutput(string text)
        {
            m_Output.AppendText(text + Environment.NewLine);
        }

        /// <summary>
        /// A value per field, secure ones in password cells; null when cancelled.
        /// </summary>
        private Dictionary<string, PSObject> AskFields(string caption, string message, Collection<FieldDescription> fields)
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.Columns.Add("Name", "Name");
            grid.Columns.Add("Value", "Value");
            grid.Columns[0].ReadOnly = true;
            foreach (FieldDescription f in fields)
            {
                // One row per field, in the fields' order; rows for SecureString fields get a
                // password cell so the typed text is masked.
                int i = grid.Rows.Add(f.Label, string.Empty);
                if (f.ParameterTypeFullName == typeof(SecureString).FullName)
                {
                    grid.Rows[i].Cells[1] = new PasswordCell();
                }
            }
            // OK is button 0; Cancel (1) or closing the dialog (-1) returns null.
            if (Ask(caption, message, grid, "OK", "Cancel") != 0)
            {
                return null;
            }
            Dictionary<string, PSObject> result = new Dictionary<string, PSObject>();
            // Rows are read back by index because they were added in the fields' order; results
            // are keyed by each field's Name, not its Label, and an empty cell yields an empty
            // string.
            for (int i = 0; i < fields.Count; i++)
            {
                DataGridViewCell cell = grid.Rows[i].Cells[1];
                string text = cell.Value as string ?? string.Empty;
                object value = text;
                if (cell is PasswordCell)
                {
                    SecureString secure = new SecureString();
                    // A password cell's text is copied character by character into a SecureString.
                    foreach (char c in text) secure.AppendChar(c);
                    value = secure;
                }
                result[fields[i].Name] = new PSObject(value);
            }
            return result;
        }

        /// <summary>
        /// A dialog with the message, the body and a button per answer: the chosen one's index,
        /// or -1 when closed.
        /// </summary>
        private int Ask(string caption, string message, Control body, params string[] buttons)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = caption ?? Text;
                dialog.StartPosition = FormStartPosition.CenterParent;
                // A dialog with a body is 280 high, leaving room for it between the message and
                // the buttons; one without is 160.
                dialog.Size = new Size(420, body == null ? 160 : 280);
                Label label = new Label();
                label.Text = message;
                label.Dock = DockStyle.Top;
                label.Height = 40;
                FlowLayoutPanel bar = new FlowLayoutPanel();
                bar.Dock = DockStyle.Bottom;
                bar.Height = 36;
                int answer = -1;
                for (int i = 0; i < buttons.Length; i++)
                {
                    // Each click handler needs its own copy, because the loop variable is shared:
                    // with two buttons, every handler would otherwise see i = 2 once the loop
                    // ends.
                    int index = i;
                    Button b = new Button();
                    b.Text = buttons[i];
                    b.Click += (s, e) =>
                    {
                        // Ends any edit in progress so the value being typed is committed before
                        // AskFields reads the cells.
                        if (body is DataGridView) ((DataGridView)body).EndEdit();
                        answer = index;
                        dialog.Close();
                    };
                    bar.Controls.Add(b);
                }
                if (body != null)
                {
                    // The Fill body is added before the docked label and button bar, so it takes
                    // only the space they leave.
                    dialog.Controls.Add(body);
                }
                dialog.Controls.Add(label);
                dialog.Controls.Add(bar);
                // Shows the dialog modally with this window as its owner; the call returns once a
                // button or the close box closes it.
                dialog.ShowDialog(this);
                // The body outlives the dialog, so its values can still be read.
                dialog.Controls.Remove(body);
                return answer;
            }
        }

        #endregion

        /// <summary>
        /// Delivers the shell's messages on the window's thread.
        /// </summary>
        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control m_Form;

            public FormContext(Control form)
            {
                m_Form = form;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post queues the callback on the window's thread and returns at once.
                m_Form.BeginInvoke(d, state);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                // Send runs the callback on the window's thread and waits for it to finish.
                m_Form.Invoke(d, state);
            }
        }
    }
}
