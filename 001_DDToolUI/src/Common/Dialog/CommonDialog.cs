/*
 * Static helpers that show Windows Forms file and folder dialogs for projects and data files. Each
 * returns the chosen path, or an empty string when the user cancels or the dialog throws. Callers
 * must therefore test for an empty result.
 */
using System;
using System.Windows.Forms;
using DDTool.Application.DataFile;
using DDTool.Application.Project;
using DDTool.UI.Common.Resources;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace DDTool.UI.Common.Dialog
{
    internal static class CommonDialog
    {
        internal static string OpenProjecFileDialog()
        {
            // The filter label is the localised ProjectFile text, and the dialog opens in the
            // default project folder.
            return OpenFileDialog(ResourceManagers.GetApplicationString("ProjectFile"), Project.Extension, Project.Extension_k_dd, Project.DefaultProjectFolderLocation);
        }

        internal static string OpenProjectFolderBrowserDialog()
        {
            try
            {
                using var dialog = new FolderBrowserDialog();
                dialog.InitialDirectory = Project.DefaultProjectFolderLocation;
                dialog.AutoUpgradeEnabled = true;
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }

        /// <summary>
        /// No initial directory is given, so the dialog picks its own start folder. Both filter
        /// entries name the same data file extension, labelled with its wildcard pattern.
        /// </summary>
        internal static string OpenFeaturesFileDialog()
        {
            return OpenFileDialog($"*.{DataFileService.dataFileExtension}", DataFileService.dataFileExtension, DataFileService.dataFileExtension, null);
        }
        /// <summary>
        /// The filter must follow the Windows Forms pattern form: pairs of label and wildcard
        /// joined by bars.
        /// </summary>
        public static string OpenFileDialog(string title, string filter)
        {
            try
            {
                using OpenFileDialog dialog = new();
                dialog.AutoUpgradeEnabled = true;
                dialog.Multiselect = false;
                dialog.Title = title;
                dialog.Filter = filter;
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    return dialog.FileName;
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }
        /// <summary>
        /// Builds a two-entry filter. With extensions abc and xyz and label P, it reads 'P
        /// (.abc)|*.abc|(.xyz)|*.xyz', and DefaultExt becomes '.abc'.
        /// </summary>
        private static string OpenFileDialog(string filename, string extension, string extension_k_dd, string? initialDirectory)
        {
            try
            {
                using OpenFileDialog dialog = new();
                dialog.AutoUpgradeEnabled = true;
                dialog.Multiselect = false;
                dialog.DefaultExt = "." + extension;
                dialog.Filter = $"{filename} (.{extension})|*.{extension}|(.{extension_k_dd})|*.{extension_k_dd}";
                // A null directory keeps the dialog's own default start folder.
                if (initialDirectory != null)
                {
                    dialog.InitialDirectory = initialDirectory;
                }
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    return dialog.FileName;
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }
    }
}
