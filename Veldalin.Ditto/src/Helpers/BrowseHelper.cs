/*
 * Shows a folder or file picker and passes the chosen path or paths to a callback. The callback
 * runs only when the user confirms, so cancelling or closing the dialog leaves it uncalled.
 * Folders use the Windows Forms FolderBrowserDialog, whose ShowDialog returns a DialogResult.
 * Files use the WPF OpenFileDialog, whose ShowDialog returns a nullable bool.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace Veldalin.Ditto.Helpers
{
    public static class BrowseHelper
    {
        public static void Folder(Action<string> action)
        {
            var dialog = new FolderBrowserDialog();

            var result = dialog.ShowDialog();
            if (result != DialogResult.OK)
                return;

            action.Invoke(dialog.SelectedPath);
        }

        public static void File(Action<string> action)
        {
            var dialog = new OpenFileDialog { Multiselect = false };

            _File(dialog, action);
        }

        private static void _File(OpenFileDialog dialog, Action<string> action)
        {
            var result = dialog.ShowDialog();
            // The result is a bool?, so both null and false count as a cancel.
            if (result != true)
                return;

            action.Invoke(dialog.FileName);
        }

        public static void Files(Action<System.Collections.Generic.IEnumerable<string>> action)
        {
            var dialog = new OpenFileDialog { Multiselect = true };

            _Files(dialog, action);
        }

        private static void _Files(OpenFileDialog dialog, Action<System.Collections.Generic.IEnumerable<string>> action)
        {
            var result = dialog.ShowDialog();
            if (result != true)
                return;

            action.Invoke(dialog.FileNames);
        }
    }
}
