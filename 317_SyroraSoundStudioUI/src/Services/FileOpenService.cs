/*
 * Shows a multi-select open-file dialog for supported sound formats, owned by the given window and
 * always run on that window's dispatcher thread. The first filter entry combines every supported
 * extension, and the format filters from ISupportedAudioFormats follow it. The dialog starts in
 * the configured import folder when that folder exists. Calls return the chosen paths, or null
 * when the user cancels or a type initializer fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Microsoft.Win32;

namespace Syrora.SoundStudio.UI.Services
{
    public sealed class FileOpenService : IFileOpenService
    {
        private static readonly Logger<FileOpenService> Logger = new NLogLogger<FileOpenService>();

        private readonly Window owner;
        private readonly ISupportedAudioFormats supportedFormats;
        private readonly IHcpSettingsManager settings;
        private readonly IFileSystemService files;
        private readonly IMessageDialogService displayMessage;

        public FileOpenService(
            Window owner,
            ISupportedAudioFormats supportedFormats,
            IHcpSettingsManager settings,
            IFileSystemService files, IMessageDialogService displayMessage)
        {
            this.owner = owner;
            this.supportedFormats = supportedFormats;
            this.settings = settings;
            this.files = files;
            this.displayMessage = displayMessage;
        }

        public string[] BrowseSoundFiles()
        {
            if (!this.owner.Dispatcher.CheckAccess())
            {
                // Calls from another thread re-run the method synchronously on the owner's thread
                // and return its result.
                return this.owner.Dispatcher.Invoke(this.BrowseSoundFiles);
            }

            try
            {
                // Filter entries are display|pattern pairs. Extensions "wav" and "mp3" give
                // "<all-supported text> (*.*)|*.wav;*.mp3".
                var fileExtensionFilters = new List<string>
                {
                    SoundsResources.Current.OpenFileDialogAllSupportedFilesText.Value + " (*.*)|" + string.Join(";", this.supportedFormats.SupportedExtensions.Select(x => "*." + x))
                };
                fileExtensionFilters.AddRange(supportedFormats.SupportedFilesFilter);
                var fileDialog = new OpenFileDialog
                {
                    InitialDirectory = this.GetInitialDirectory(),
                    RestoreDirectory = true,
                    Filter = string.Join("|", fileExtensionFilters),
                    Multiselect = true,
                };

                // ShowDialog returns a nullable bool, and only true (OK) returns the selected
                // names.
                if (fileDialog.ShowDialog(this.owner).Value)
                {
                    return fileDialog.FileNames;
                }
            }
            catch (System.TypeInitializationException ex)
            {
                // Only TypeInitializationException is caught; it is logged and reported to the
                // user as a missing codec, and any other exception propagates to the caller.
                Logger.LogException(ex);
                displayMessage.ShowDialog(SoundsResources.Current.OpenFileDialogCodecMissingHeaderText.Value,
                                          SoundsResources.Current.OpenFileDialogCodecMissingInstructionText.Value);
            }
            
            return null;
        }

        private string GetInitialDirectory()
        {
            // If the configured import path does not exist according to the file system service,
            // the process's current directory is used.
            if (!this.files.DirectoryExists(this.settings.HcpData.DefaultImportSoundsPath))
            {
                return Directory.GetCurrentDirectory();
            }

            return this.settings.HcpData.DefaultImportSoundsPath;
        }
    }
}
