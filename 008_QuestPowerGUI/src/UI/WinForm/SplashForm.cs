/*
 * Shows a borderless, centered splash window that draws a single image and animates it when the
 * image has several frames. IViewPart.Show runs the form's own message loop, and IViewPart.Hide
 * closes it, possibly from another thread. Once the form is shown, the image animator reports
 * frame changes, each change repaints the form, and each paint advances the frame and draws it.
 * Dispose stops the animation before the form is released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.PowerGUI.UI.WinForm.Properties;

namespace Quest.PowerGUI.UI.WinForm {
    /// <summary>
    /// Of the IItem and IContainer members, only ReturnType can be used (it returns null); every
    /// other one throws NotSupportedException.
    /// </summary>
    public class SplashForm : Form, IViewPart, IHostPart, IContainer, IItem {
        /// <summary>
        /// Image that OnPaint draws; Dispose clears it only when an animation was started.
        /// </summary>
        private Image m_CurImage;
        /// <summary>
        /// Handler registered with ImageAnimator; it is non-null only while an animation runs, and
        /// Dispose uses that to decide whether to stop one.
        /// </summary>
        private EventHandler m_Animator;

        #region Win Designer
        private System.ComponentModel.IContainer components;

        public SplashForm() {
            InitializeComponent();
            m_CurImage=Resources.Sim;
            Icon=Resources.mainicon;
        }

        void IViewPart.Show() {
            // Application.Run blocks the calling thread until the form closes, so Show returns
            // only after Hide or some other close.
            System.Windows.Forms.Application.Run(this);
        }

        /// <summary>
        /// Hide may come from another thread while Show's message loop runs, so the form is
        /// closed on its own thread.
        /// </summary>
        void IViewPart.Hide() {
            if(InvokeRequired)
                Invoke(new MethodInvoker(Close));
            else
                Close();
        }

        void IHostPart.Initialize(SettingsManager settings) {
        }

        void IHostPart.Shutdown() {
            Dispose(true);
        }

        MessageDispatcher IHostPart.Dispatcher {
            get {
                throw new NotSupportedException();
            }
        }

        Guid IItem.ID {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        string IItem.ParentID {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        string IItem.Name {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        string IItem.Type {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        string IItem.ReturnType {
            get {
                // Unlike the other members, this returns null instead of throwing, and its setter
                // discards the value.
                return null;
            }
            set {
            }
        }

        string IItem.Predefined {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        object IItem.Value {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        IList<IItem> IContainer.Items {
            get {
                throw new NotSupportedException();
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            if(m_CurImage!=null) {
                // UpdateFrames moves each animating image to the frame that is now due, then the
                // current frame is drawn at its natural size from the top-left corner.
                System.Drawing.ImageAnimator.UpdateFrames();
                e.Graphics.DrawImage(m_CurImage, new Point(0, 0));
            }
        }

        private void OnFrameChanged(Object o, EventArgs e) {
            // Frame changes arrive on the animator's own thread; a change that comes before the
            // window handle exists is dropped, since there is nothing to repaint and marshalling
            // needs the handle.
            if(IsHandleCreated) {
                if(InvokeRequired) {
                    EventHandler handler = new EventHandler(OnFrameChanged);
                    // BeginInvoke queues the repaint without making the animator thread wait for
                    // the UI thread.
                    BeginInvoke(handler, o, e);
                }
                else
                    Invalidate();
            }
        }

        private void SplashForm_Shown(object sender, EventArgs e) {
            // Animation starts only once the form is shown, so the handle exists; a single-frame
            // image registers no handler and is just painted.
            if(System.Drawing.ImageAnimator.CanAnimate(m_CurImage)) {
                m_Animator=new EventHandler(OnFrameChanged);
                System.Drawing.ImageAnimator.Animate(m_CurImage, m_Animator);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(m_Animator!=null) {
                    // Unregistering the handler stops frame callbacks into the form after it is
                    // disposed.
                    System.Drawing.ImageAnimator.StopAnimate(m_CurImage, m_Animator);
                    m_CurImage=null;
                    m_Animator=null;
                }

                if(components!=null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            SuspendLayout();
            // 
            // SplashForm
            // 
            AutoScaleDimensions=new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode=AutoScaleMode.None;
            AutoSize=true;
            BackgroundImageLayout=ImageLayout.Center;
            ClientSize=new System.Drawing.Size(440, 330);
            DoubleBuffered=true;
            FormBorderStyle=FormBorderStyle.None;
            Name="SplashForm";
            ShowIcon=false;
            ShowInTaskbar=false;
            StartPosition=FormStartPosition.CenterScreen;
            Text="SplashForm";
            Shown+=SplashForm_Shown;
            ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
