/*
 * Shows WPF windows with the host process's main window set as their native owner. Show returns at
 * once, while ShowDialog blocks until the window closes and returns its DialogResult.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace EGBase
{
    public static class EGUIHelper
    {
        /// <summary>
        /// 以Modeless的方式显示dialog
        /// </summary>
        public static void ShowDialogModeless(Window dlg)
        {
            var win = new WindowInteropHelper(dlg);
            win.Owner = Process.GetCurrentProcess().MainWindowHandle;
            dlg.Show();
        }

        /// <summary>
        /// 以模态方式显示dialog
        /// </summary>
        public static bool? ShowDialogPopup(Window dlg)
        {
            var win = new WindowInteropHelper(dlg);
            win.Owner = Process.GetCurrentProcess().MainWindowHandle;
            return dlg.ShowDialog();
        }
    }
}
