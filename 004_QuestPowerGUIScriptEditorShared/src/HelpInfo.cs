/*
 * Shows generated help pages in a form that holds a web browser and back and next buttons. Each
 * page goes through Prepare, which has DataToXML write a temporary XML file and points the browser
 * at it. The previous file is deleted when a page is replaced and when the form is disposed.
 * History is kept as two stacks of the help objects themselves, so going back rebuilds the page
 * rather than reusing a file. A link clicked inside a page is cancelled and raised as
 * HelpRequested with the URL's last segment, and UpdateData shows a new topic while pushing the
 * current one onto the back stack.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.ScriptEditor.Shared;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// Delegate for Help Requested event
    /// </summary>
    /// <param name="sender">Form</param>
    /// <param name="topicRequested">topic requested</param>
    public delegate void HelpRequestedHandler(object sender, string topicRequested);

	/// <summary>
	/// Provides controls for display help info in the WebBrowser
	/// </summary>
	public class HelpInfo : Form
	{
        #region Fields
        /// <summary>
        /// Backing delegate for HelpRequested; null while nobody is subscribed.
        /// </summary>
        private HelpRequestedHandler _helpRequested;
        /// <summary>
        /// Temporary file of the page now shown, deleted before the next page is built.
        /// </summary>
        private string m_Path;
        /// <summary>
        /// Set just before each Navigate so that the browser's own load of the generated file
        /// passes webBr_Navigating; cleared after that one navigation.
        /// </summary>
        private bool m_MainLinkNavigate;
        /// <summary>
        /// Back and next stacks, with the last element as the top. They are created on first use,
        /// so either may still be null.
        /// </summary>
        private IList<object> m_BackLinks;
        private IList<object> m_NextLinks;
        /// <summary>
        /// Help object of the page now shown; it is pushed onto a stack when the page is left.
        /// </summary>
        private object m_CurrentData;
        private System.ComponentModel.IContainer components;
        private WebBrowser webBr;
        private ToolStrip ts;
        private ToolStripButton tsBtnBack;
        private ToolStripButton tsBtnNext;
        private ToolStripContainer toolStripContainer1;
        private ToolStripContainer toolStripContainer2;
        #endregion

        #region Ctor

        /// <summary>
		/// Initializes a new instance of the <see cref="HelpInfo"/> class.
		/// </summary>
		public HelpInfo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HelpInfo"/> class.
		/// </summary>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		public HelpInfo(bool visible)
		{
			InitializeComponent();
			this.Visible = visible;
		}
		#endregion

		#region Helper
		/// <summary>
        /// Prepare data for filling by method DataToXML.FillStructInXML(CmdLetHelpInformer helpData)
        /// </summary>
        /// <param name="data">CmdLetHelpAnalizer after it was updated by call 
        /// AnalyzeCmdLetHelp method of ScriptAnalizer</param>
        public void PrepareData(object data)
        {
            Application.DoEvents();
            Prepare(data);
            // First display leaves history unchanged, unlike UpdateData, which records the page
            // being left.
            tsBtnBack.Enabled = m_BackLinks != null && m_BackLinks.Count > 0;
            tsBtnNext.Enabled = m_NextLinks != null && m_NextLinks.Count > 0;
        }

        /// <summary>
        /// Update current data due to previous clicked link
        /// </summary>
        public void UpdateData(object data)
        {
            try
			{
				// The previous page's file is removed first; any exception, such as one for a file
				// still in use, is swallowed.
				File.Delete(m_Path);
            }
			catch
			{
                //Here is not any response
            }
            if (m_BackLinks == null)
            {
                m_BackLinks = new List<object>();
            }
            m_BackLinks.Add(m_CurrentData);
            
            // Opening a new topic pushes the current one and clears the next stack, as in a
            // browser's history.
            Prepare(data);
            if (m_NextLinks != null)
            {
                m_NextLinks.Clear();
            }
            tsBtnBack.Enabled = m_BackLinks != null && m_BackLinks.Count > 0;
            tsBtnNext.Enabled = m_NextLinks != null && m_NextLinks.Count > 0;
        }
        #endregion

        #region Event
        /// <summary>
        /// Event Help requested for update topics
        /// </summary>
        public event HelpRequestedHandler HelpRequested
        {
            add { _helpRequested += value; }
            remove { _helpRequested -= value; }

        }

        /// <summary>
        /// Do prepare for the web browser work
        /// </summary>
        private void Prepare(object data)
        {
            // A new DataToXML per page gives each page its own GUID-named file.
            DataToXML toXML = new DataToXML();
            //fill given file by value from property helpData
            toXML.FillData(data);
            m_CurrentData = data;
            m_Path = toXML.Path;
            // Must be set before Navigate, so the Navigating event for this URL is let through.
            m_MainLinkNavigate = true;
            webBr.Navigate(m_Path);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
                this.Close();
            base.OnKeyDown(e);
        }

		private void webBr_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				this.Close();
		}

		private void webBr_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string LinkName = e.Url.Segments[e.Url.Segments.GetLength(0) - 1];
            // Only the first navigation after Prepare passes; any later one with a non-empty last
            // segment is cancelled and handed to HelpRequested.
            if (LinkName != string.Empty && !m_MainLinkNavigate )
            {
                e.Cancel = true;
                if (_helpRequested != null)
                {
                    _helpRequested(this, LinkName);
                }
            }
            m_MainLinkNavigate = false;
        }
        #endregion

		private void HelpInfo_Activated(object sender, EventArgs e)
		{
			webBr.Select();
		}

        #region CommandEventHandler
        private void tsBtnBack_Click(object sender, EventArgs e)
        {
            if(m_BackLinks != null && m_BackLinks.Count > 0)
            {
                if (m_NextLinks == null)
                {
                    m_NextLinks = new List<object>();
                }
                // Back pushes the current object onto the next stack, then rebuilds the page from
                // the top of the back stack.
                m_NextLinks.Add(m_CurrentData);
                try
                {
                    // As in UpdateData, a failed delete is ignored.
                    File.Delete(m_Path);
                }
                catch
                {
                }
                // Prepare reads the top entry before RemoveAt pops it, and m_CurrentData then
                // becomes that entry.
                Prepare(m_BackLinks[m_BackLinks.Count - 1]);
                m_BackLinks.RemoveAt(m_BackLinks.Count -1);
            }
            tsBtnBack.Enabled = m_BackLinks != null && m_BackLinks.Count > 0;
            tsBtnNext.Enabled = m_NextLinks != null && m_NextLinks.Count > 0;
        }

        private void tsBtnNext_Click(object sender, EventArgs e)
        {
            if (m_NextLinks != null && m_NextLinks.Count > 0)
            {
                if (m_BackLinks == null)
                {
                    m_BackLinks = new List<object>();
                }
                m_BackLinks.Add(m_CurrentData);
                try
                {
                    // As in UpdateData, a failed delete is ignored.
                    File.Delete(m_Path);
                }
                catch
                {
                }
                // Mirror of back: the top of the next stack is shown and then popped, and the page
                // that was left goes onto the back stack.
                Prepare(m_NextLinks[m_NextLinks.Count - 1]);
                m_NextLinks.RemoveAt(m_NextLinks.Count -1);
            }
            tsBtnNext.Enabled = m_NextLinks != null && m_NextLinks.Count > 0;
            tsBtnBack.Enabled = m_BackLinks != null && m_BackLinks.Count > 0;
        }
        #endregion

        private void toolStripContainer1_ContentPanel_Load(object sender, EventArgs e)
        {

        }

        private void HelpInfo_Load(object sender, EventArgs e)
        {

        }

        private void ts_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void toolStripContainer2_TopToolStripPanel_Click(object sender, EventArgs e)
        {

        }

        private void toolStripContainer1_TopToolStripPanel_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check stops cleanup from running twice; the last page's temporary
            // file is deleted here.
            if (disposing && !IsDisposed)
			{
                // Release managed and unmanaged resources
				try
				{
					System.IO.File.Delete(m_Path);
				}
				catch
				{
					// Failure to delete the temporary file is ignored
				}
				if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpInfo));
            this.webBr = new WebBrowser();
            this.ts = new ToolStrip();
            this.tsBtnBack = new ToolStripButton();
            this.tsBtnNext = new ToolStripButton();
            this.toolStripContainer1 = new ToolStripContainer();
            this.toolStripContainer2 = new ToolStripContainer();
            this.ts.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStripContainer2.ContentPanel.SuspendLayout();
            this.toolStripContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBr
            // 
            this.webBr.Dock = DockStyle.Fill;
            this.webBr.Location = new System.Drawing.Point(0, 1);
            this.webBr.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBr.Name = "webBr";
            this.webBr.Size = new System.Drawing.Size(595, 342);
            this.webBr.TabIndex = 0;
            this.webBr.Navigating += new WebBrowserNavigatingEventHandler(this.webBr_Navigating);
            this.webBr.PreviewKeyDown += new PreviewKeyDownEventHandler(this.webBr_PreviewKeyDown);
            // 
            // ts
            // 
            this.ts.Dock = DockStyle.Fill;
            this.ts.GripStyle = ToolStripGripStyle.Hidden;
            this.ts.Items.AddRange(new ToolStripItem[] {
                this.tsBtnBack,
                this.tsBtnNext});
            this.ts.Location = new System.Drawing.Point(0, 0);
            this.ts.Name = "ts";
            this.ts.RightToLeft = RightToLeft.No;
            this.ts.Size = new System.Drawing.Size(102, 25);
            this.ts.TabIndex = 1;
            this.ts.Text = "toolStrip1";
            this.ts.ItemClicked += new ToolStripItemClickedEventHandler(this.ts_ItemClicked);
            // 
            // tsBtnBack
            // 
            this.tsBtnBack.Image = (System.Drawing.Image)resources.GetObject("tsBtnBack.Image");
            this.tsBtnBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnBack.Name = "tsBtnBack";
            this.tsBtnBack.RightToLeftAutoMirrorImage = true;
            this.tsBtnBack.Size = new System.Drawing.Size(49, 22);
            this.tsBtnBack.Text = Properties.Resources.HELP_MENU_ITEM_BACK;
            this.tsBtnBack.Click += new EventHandler(this.tsBtnBack_Click);
            // 
            // tsBtnNext
            // 
            this.tsBtnNext.Image = (System.Drawing.Image)resources.GetObject("tsBtnNext.Image");
            this.tsBtnNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnNext.Name = "tsBtnNext";
            this.tsBtnNext.RightToLeftAutoMirrorImage = true;
            this.tsBtnNext.Size = new System.Drawing.Size(50, 22);
            this.tsBtnNext.Text = Properties.Resources.HELP_MENU_ITEM_NEXT;
            this.tsBtnNext.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.tsBtnNext.Click += new EventHandler(this.tsBtnNext_Click);
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.toolStripContainer2);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(599, 372);
            this.toolStripContainer1.ContentPanel.Load += new EventHandler(this.toolStripContainer1_ContentPanel_Load);
            this.toolStripContainer1.Dock = DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(599, 397);
            this.toolStripContainer1.TabIndex = 2;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.ts);
            this.toolStripContainer1.TopToolStripPanel.RightToLeft = RightToLeft.Yes;
            this.toolStripContainer1.TopToolStripPanel.Click += new EventHandler(this.toolStripContainer1_TopToolStripPanel_Click);
            // 
            // toolStripContainer2
            // 
            this.toolStripContainer2.ContentPanel.BorderStyle = BorderStyle.Fixed3D;
            this.toolStripContainer2.ContentPanel.Controls.Add(this.webBr);
            this.toolStripContainer2.ContentPanel.Padding = new Padding(0, 1, 0, 0);
            this.toolStripContainer2.ContentPanel.Size = new System.Drawing.Size(599, 347);
            this.toolStripContainer2.Dock = DockStyle.Fill;
            this.toolStripContainer2.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer2.Name = "toolStripContainer2";
            this.toolStripContainer2.Size = new System.Drawing.Size(599, 372);
            this.toolStripContainer2.TabIndex = 3;
            this.toolStripContainer2.Text = "toolStripContainer2";
            this.toolStripContainer2.TopToolStripPanel.Click += new EventHandler(this.toolStripContainer2_TopToolStripPanel_Click);
            // 
            // HelpInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(599, 397);
            this.Controls.Add(this.toolStripContainer1);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.Name = "HelpInfo";
            this.Text = Properties.Resources.HELP_MENU_ITEM_CAPTION;
            this.Activated += new EventHandler(this.HelpInfo_Activated);
            this.Load += new EventHandler(this.HelpInfo_Load);
            this.ts.ResumeLayout(false);
            this.ts.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStripContainer2.ContentPanel.ResumeLayout(false);
            this.toolStripContainer2.ResumeLayout(false);
            this.toolStripContainer2.PerformLayout();
            this.ResumeLayout(false);
        }
	}
}
