/*
 * Restores a form's maximized state or size from a settings item, and saves them back, so a layout
 * stored on close can be reapplied on open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    public static class WinFormUtils
    {
        public static void ApplyFormItemSettings(SettingsPropertiesItem item, Form form)
        {
            if (item == null || form == null)
                throw new ArgumentNullException();

            // Maximized takes precedence; the stored size is then not applied.
            if (item.Maximize)
                form.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            else
            {
                // An empty size leaves the form's size unchanged.
                if (item.Size != Size.Empty)
                {
                    // A saved size larger than the primary screen, e.g. 2000x900 on a 1920x1080
                    // screen, is replaced by the full screen size and also written back to the
                    // item.
                    if(Screen.PrimaryScreen.Bounds.Width < item.Size.Width || Screen.PrimaryScreen.Bounds.Height < item.Size.Height)
                        item.Size = Screen.PrimaryScreen.Bounds.Size;

                    form.Size = item.Size;
                }
                    
            }
        }

        public static void SaveFormItemSettings(SettingsPropertiesItem item, Form form)
        {
            if (item == null || form == null)
                throw new ArgumentNullException();

            // The size is taken even when maximized, so it holds the maximized bounds rather than
            // the restored size; a minimized form keeps the size saved before.
            if (form.WindowState != System.Windows.Forms.FormWindowState.Minimized)
                item.Size = form.Size;
            item.Maximize = form.WindowState == System.Windows.Forms.FormWindowState.Maximized;
        }
    }
}
