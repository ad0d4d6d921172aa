/*
 * Shows a Win32 open-file dialog with a title and filter supplied by the caller. GetFileName
 * allows one selection and returns it or null; GetFileNames allows several and returns them, or an
 * empty array when the dialog is cancelled.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Implements the <see cref="IOpenFileService"/>.
    /// </summary>
    [Export(typeof(IOpenFileService))]
    public class OpenFileService : IOpenFileService
    {
        /// <inheritdoc/>
        public string GetFileName(string title, string filter)
        {
            var fileNames = GetFileNames(title, filter, isMultiselect: false);
            // An empty array means the dialog was cancelled.
            if (!fileNames.Any())
            {
                return null;
            }

            return fileNames[0];
        }

        /// <inheritdoc/>
        public string[] GetFileNames(string title, string filter)
        {
            return GetFileNames(title, filter, isMultiselect: true);
        }
        
        private static string[] GetFileNames(string title, string filter, bool isMultiselect)
        {
            // Show the dialog.
            var dialog = new OpenFileDialog
            {
                Title = title,
                Filter = filter,
                Multiselect = isMultiselect
            };

            // Process the input.
            var result = dialog.ShowDialog() == true;
            // Comparing the nullable result with true treats both false and null as a cancel.
            return result ? dialog.FileNames : Array.Empty<string>();
        }
    }
}
