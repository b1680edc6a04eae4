/*
 * Declares the P/Invoke entry points for the common Open and Save file dialogs and for bringing a
 * window to the foreground, plus the OPENFILENAME layout that both dialog calls read and fill in.
 */
using System;
using System.Runtime.InteropServices;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The comdlg32 and user32 functions the program calls.
    /// </summary>
    public static class Win32Helper
    {
        public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sequential layout keeps the fields in declaration order to match the native structure,
        /// and CharSet.Auto picks the Unicode entry points and strings on current Windows; as a
        /// class it is passed by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class OPENFILENAME
        {
            /// <summary>
            /// The dialog functions check this size field, so it is computed from the managed
            /// layout.
            /// </summary>
            public int lStructSize = Marshal.SizeOf(typeof(OPENFILENAME));
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public string lpstrFilter;
            public string lpstrCustomFilter;
            public int nMaxCustFilter;
            public int nFilterIndex;
            /// <summary>
            /// An IntPtr rather than a string because the dialog writes the chosen path into the
            /// caller's buffer, whose size in characters nMaxFile gives.
            /// </summary>
            public IntPtr lpstrFile;
            public int nMaxFile;
            public string lpstrFileTitle;
            public int nMaxFileTitle;
            public string lpstrInitialDir;
            public string lpstrTitle;
            public int Flags;
            public short nFileOffset;
            public short nFileExtension;
            public string lpstrDefExt;
            public IntPtr lCustData;
            public WndProc lpfnHook;
            public string lpTemplateName;
            public IntPtr pvReserved;
            public int dwReserved;
            public int FlagsEx;
        }

        /// <summary>
        /// Returns nonzero when a file is chosen and zero on cancel or error; [In, Out] copies the
        /// dialog's changes back into ofn.
        /// </summary>
        [DllImport("comdlg32.dll", CharSet = CharSet.Auto)]
        public static extern int GetOpenFileName([In, Out] OPENFILENAME ofn);

        [DllImport("comdlg32.dll", CharSet = CharSet.Auto)]
        public static extern int GetSaveFileName([In, Out] OPENFILENAME ofn);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
