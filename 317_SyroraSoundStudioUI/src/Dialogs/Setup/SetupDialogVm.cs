/*
 * First-run setup dialog view model that proposes an import folder for sounds and lets the user
 * confirm or decline. On close it writes the chosen path to the settings, clears ShowSetupScreen
 * and saves. The Yes and No commands differ only in Result, and OnClose persists the same data
 * whichever was chosen.
 */
using System;
using System.IO;
using System.Windows.Input;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using ReactiveUI;
using System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Dialogs.Setup
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SetupDialogVm : DialogViewModel
    {
        private readonly IHcpSettingsManager settingsManager;
        private string importPath;

        public SetupDialogVm(IHcpSettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
            this.YesCommand = new RelayCommand(this.OnYes);
            this.NoCommand = new RelayCommand(this.OnNo);
            // Assigned to the field directly, so no change notification is raised during
            // construction.
            this.importPath = this.GetMusicFolderPath();
        }

        public string ImportPath
        {
            get => this.importPath;
            set => this.RaiseAndSetIfChanged(ref this.importPath, value);
        }

        public ICommand YesCommand { get; }

        public ICommand NoCommand { get; }

        public override void OnClose()
        {
            base.OnClose();
            // Runs after base.OnClose and saves the path even when the user chose No;
            // ShowSetupScreen is cleared in either case.
            this.settingsManager.HcpData.DefaultImportSoundsPath = ImportPath;
            this.settingsManager.HcpData.ShowSetupScreen = false;
            this.settingsManager.Save();
        }

        private void OnNo()
        {
            this.Result = DialogResult.Cancel;
            this.RequestClose(false, false);
        }

        private void OnYes()
        {
            this.Result = DialogResult.OK;
            this.RequestClose(false, false);
        }

        private string GetMusicFolderPath()
        {
            // Falls back from the Music folder to Documents (Personal), then Desktop, then the
            // process's current directory, taking the first folder that exists on disk.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            if (!Directory.Exists(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            if (!Directory.Exists(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            if (!Directory.Exists(path))
            {
                return Directory.GetCurrentDirectory();
            }

            return path;
        }
    }
}
