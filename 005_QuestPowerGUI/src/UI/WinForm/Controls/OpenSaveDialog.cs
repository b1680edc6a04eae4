using System;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    /// <summary>
    /// Based on CommonOpenSaveDialog helper class from here: http://www.codeproject.com/KB/dotnet/CommonDialogs.aspx?msg=2815483#xx2815483xx
    /// Wraps the Win32 common open/save file dialog.
    /// </summary>
    public class OpenSaveDialog
    {
        /// <summary>
        /// Indicates that the selected path must exist
        /// </summary>
        private bool m_CheckPathExists;

        /// <summary>
        /// The default extension for the dialog
        /// </summary>
        private string m_DefaultExt;

        /// <summary>
        /// Indicates whether the extension is added to the filename
        /// </summary>
        private bool m_AddExtension;
        /// <summary>
        /// The default filter for the dialog
        /// </summary>
        private string m_Filter;
        /// <summary>
        /// The likely filename we will return
        /// </summary>
        private string m_FileName;
        /// <summary>
        /// Gets/Sets file name
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        /// <summary>
        /// Gets/Sets file filter
        /// </summary>
        public string Filter
        {
            get { return m_Filter; }
            set { m_Filter = value; }
        }

        /// <summary>
        /// Gets/Sets file default extension
        /// </summary>
        public string DefaultExt
        {
            get { return m_DefaultExt; }
            set { m_DefaultExt = value; }
        }

        /// <summary>
        /// Gets/Sets whether the extension is added to the filename
        /// </summary>
        public bool AddExtension
        {
            get { return m_AddExtension; }
            set { m_AddExtension = value; }
        }

        /// <summary>
        /// Gets/Sets whether the selected path must exist
        /// </summary>
        public bool CheckPathExists
        {
            get { return m_CheckPathExists; }
            set { m_CheckPathExists = value; }
        }

        /// <summary>
        /// Shows the open or save dialog
        /// </summary>
        /// <param name="parent">Any Windows Forms class that extends IWin32Window, such as the Form class.</param>
        /// <param name="saveDlg">Save/Open parameter</param>
        /// <returns>DialogResult</returns>
        public DialogResult ShowDialog(IWin32Window parent, bool saveDlg)
        {
            DialogResult  iReturn    =    DialogResult.Cancel;
            Win32Helper.OPENFILENAME    ofn = new Win32Helper.OPENFILENAME();
            // The 2000 characters set nMaxFile and therefore the longest path or multi-select list
            // the dialog can return.
            char[] achFile = new char[2000];
            
            // The base flags are combined with the optional path-exists bit below, so that bit is
            // added only when CheckPathExists is set.
            ofn.Flags = 0x00882024;
            if (this.CheckPathExists)
                ofn.Flags |= 0x00000800;

            if (parent != null)
                ofn.hwndOwner = parent.Handle;
            ofn.lpfnHook = new Win32Helper.WndProc(Hook);
            ofn.lpstrDefExt = DefaultExt;
            if (!string.IsNullOrEmpty(Filter))
                ofn.lpstrFilter = Filter.Replace('|', '\0') + "\0";
            // The buffer is pinned because the native call writes into it through a raw address;
            // it must stay pinned until the call returns and is freed in the finally block.
            System.Runtime.InteropServices.GCHandle  pinnedArray =  System.Runtime.InteropServices.GCHandle.Alloc(achFile, System.Runtime.InteropServices.GCHandleType.Pinned);
            try {
                ofn.lpstrFile = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement( achFile, 0);
                ofn.nMaxFile = achFile.Length;

                int iResult;
                if (saveDlg)
                {
                    // Only the save dialog is seeded with the current file name, and the name must
                    // be shorter than the buffer or the copy throws.
                    if (FileName != null && FileName.Length > 0)
                        Array.Copy(FileName.ToCharArray(), achFile, FileName.Length);
                    iResult = Win32Helper.GetSaveFileName(ofn);
                }
                else
                    iResult = Win32Helper.GetOpenFileName(ofn);

                // A zero result means cancel or failure, so FileName is left unchanged and Cancel
                // is returned.
                if (iResult != 0)
                {
                    // extract the returned fileNames.
                    // if the user selected multiple files with the Shift or Ctrl keys, the first filename in the list is the directory, followed by the 
                    // list of file names in the directory
                    // A single, explicitly selected file is returned as the whole path, up to its
                    // terminating null; a longer seeded name may still follow it in the buffer
                    FileName = new string(achFile).Split('\0')[0];
                    iReturn = DialogResult.OK;
                }
            }
            finally {
                if (pinnedArray.IsAllocated)
                    pinnedArray.Free();
            }

            return iReturn;
        }

        /// <summary>
        /// Implement the Callback Hook for the Win32 API calls
        /// </summary>
        /// <param name="hWnd">Parent Window</param>
        /// <param name="msg">Windows Message</param>
        /// <param name="wParam">Windows Message Parameter</param>
        /// <param name="lParam">32-bit Message Parameter</param>
        /// <returns>IntPtr</returns>
        IntPtr Hook(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // Returning zero passes every message on to the dialog's default processing.
            return IntPtr.Zero;	// always return 0
        }
    }
}
