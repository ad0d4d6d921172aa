using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;

namespace Galmeria.Genesis.SoftwareUpdater.UI
{
    /// <summary>
    /// The tray program's hidden main window: owns the tray icon and its menu, follows the update
    /// controller's notifications and opens the dialogs that ask the user.
    /// </summary>
    public class MainForm : Form, IDialogOwner
    {
        private const int SnoozeDays = 1;
        private readonly UpdateController.UpdateController updateController;
        private readonly NotifyIcon notifyIcon;
        private readonly ContextMenuStrip trayMenu;
        private readonly ToolStripMenuItem checkMenuItem;
        private readonly ToolStripMenuItem downloadMenuItem;
        private readonly ToolStripMenuItem installMenuItem;
        private readonly ToolStripMenuItem cancelDownloadMenuItem;
        private readonly ToolStripMenuItem cancelInstallationMenuItem;
        private readonly ToolStripMenuItem settingsMenuItem;
        private readonly Timer animationTimer;
        private readonly Icon idleIcon;
        private readonly Icon attentionIcon;
        private readonly List<Icon> workingIcons;
        private int animationFrame;
        private bool checking;
        private bool verifying;
        private Form openDialog;

        public MainForm(UpdateController.UpdateController controller)
        {
            updateController = controller;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            WindowState = FormWindowState.Minimized;
            Text = Config.LookupApplicationName();

            idleIcon = ResourceLoader.GetIdleIcon();
            attentionIcon = ResourceLoader.GetAttentionIcon();
            workingIcons = ResourceLoader.GetAnimationIcons();

            checkMenuItem = new ToolStripMenuItem(Strings.Get("Menu_CheckForUpdates"), null, (s, e) => updateController.UpdateCheck(true));
            downloadMenuItem = new ToolStripMenuItem(Strings.Get("Menu_Download"), null, (s, e) => updateController.StartDownload());
            installMenuItem = new ToolStripMenuItem(Strings.Get("Menu_Install"), null, (s, e) => updateController.StartInstallation());
            cancelDownloadMenuItem = new ToolStripMenuItem(Strings.Get("Menu_CancelDownload"), null, (s, e) => updateController.CancelDownload());
            cancelInstallationMenuItem = new ToolStripMenuItem(Strings.Get("Menu_CancelInstallation"), null, (s, e) => updateController.CancelInstallation());
            settingsMenuItem = new ToolStripMenuItem(Strings.Get("Menu_Settings"), null, (s, e) => ShowSettings());
            trayMenu = new ContextMenuStrip();
            trayMenu.Items.AddRange(new ToolStripItem[] { checkMenuItem, downloadMenuItem, installMenuItem, cancelDownloadMenuItem, cancelInstallationMenuItem, new ToolStripSeparator(), settingsMenuItem });
            trayMenu.Opening += (s, e) => UpdateMenu();

            notifyIcon = new NotifyIcon
            {
                Icon = idleIcon,
                Text = Text,
                ContextMenuStrip = trayMenu,
                Visible = true
            };
            notifyIcon.DoubleClick += (s, e) => ShowPendingDialog();

            animationTimer = new Timer { Interval = 250 };
            animationTimer.Tick += (s, e) => Animate();

            updateController.UpdateStatusChanged += (s, e) => OnUiThread(ShowStatus);
            updateController.CheckingForUpdate += (s, e) => OnUiThread(() => { checking = true; ShowStatus(); });
            updateController.UpdateAvailable += (s, e) => OnUiThread(() => UpdateAvailable(e));
            updateController.InstallationReady += (s, e) => OnUiThread(InstallationReady);
            updateController.InstallationReminder += (s, e) => OnUiThread(InstallationReminder);
            updateController.InstallationDeleted += (s, e) => OnUiThread(ShowStatus);
            updateController.VerifyingFileSignatures += (s, e) => OnUiThread(() => { verifying = !e.VerificationDone; ShowStatus(); });
            updateController.ApplicationIsRunning += (s, e) => OnUiThread(() => ShowDialog(DialogType.ApplicationIsRunning,
                Strings.Get("Dialog_ApplicationIsRunning") + Environment.NewLine + string.Join(Environment.NewLine, e.Data.Select(ApplicationName))));
            updateController.InstallationFilesCorrupted += (s, e) => OnUiThread(() => ShowDialog(DialogType.InstallationFilesCorrupted, Strings.Get("Dialog_InstallationFilesCorrupted")));
            updateController.ServiceNotRunning += (s, e) => OnUiThread(() => ShowDialog(DialogType.ServiceNotRunning, Strings.Get("Dialog_ServiceNotRunning")));
            updateController.InsufficientDiscSpace += (s, e) => OnUiThread(() => ShowDialog(DialogType.InsufficientDiscSpace,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Dialog_InsufficientDiscSpace"), e.RequiredDiscSpace / (1024 * 1024), e.DriveInfo.Name)));
            updateController.SettingsFailed += (s, e) => OnUiThread(() => notifyIcon.ShowBalloonTip(5000, Text,
                Strings.Get(e.Data == SettingsError.Loading ? "Balloon_SettingsNotLoaded" : "Balloon_SettingsNotSaved"), ToolTipIcon.Warning));

            FormClosed += (s, e) => notifyIcon.Dispose();
        }

        #region IDialogOwner

        public NotifyIcon NotifyIcon => notifyIcon;

        /// <summary>Percentage of the running download; 0 outside the downloading state.</summary>
        public double DownloadProgress
        {
            get
            {
                if (updateController.CurrentState != updateController.DownloadingState || updateController.UpdateManifest == null)
                {
                    return 0;
                }
                try
                {
                    return updateController.DownloadService.GetDownloadProgress(updateController.UpdateManifest.DownloadJob);
                }
                catch (DownloadServiceException ex)
                {
                    LogHandler.Instance.AddError(LogLevel.ApplicationError, "Download progress not available.", ex);
                    return 0;
                }
            }
        }

        /// <summary>Estimated time left of the running download, from the bytes transferred since it was started or resumed.</summary>
        public string RemainingTimeString
        {
            get
            {
                if (updateController.CurrentState != updateController.DownloadingState || updateController.UpdateManifest == null)
                {
                    return string.Empty;
                }
                var progress = updateController.DownloadService.UpdateJob(updateController.UpdateManifest.DownloadJob).JobProgress;
                var transferred = progress.BytesTransferred - Math.Min(progress.BytesTransferred, updateController.InitBytesTransferred);
                var elapsed = DateTime.Now - updateController.Preferences.UpdateDownloadDate;
                if (transferred == 0 || progress.BytesTotal == 0 || progress.BytesTotal == ulong.MaxValue || elapsed.TotalSeconds <= 0)
                {
                    return Strings.Get("Status_RemainingUnknown");
                }
                var remaining = TimeSpan.FromSeconds(elapsed.TotalSeconds * (progress.BytesTotal - progress.BytesTransferred) / transferred);
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("Status_Remaining"), (int)remaining.TotalMinutes, remaining.Seconds);
            }
        }

        #endregion

        /// <summary>The window stays hidden: the program lives in the tray.</summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(false);
        }

        private void OnUiThread(Action action)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void ShowStatus()
        {
            var state = updateController.CurrentState;
            string status;
            if (checking)
                status = Strings.Get("Status_Checking");
            else if (verifying)
                status = Strings.Get("Status_Verifying");
            else if (state == updateController.DownloadingState)
                status = string.Format(CultureInfo.CurrentCulture, Strings.Get("Status_Downloading"), DownloadProgress);
            else if (state == updateController.InstallWaitState)
                status = Strings.Get("Status_InstallReady");
            else if (state == updateController.InstallingState)
                status = Strings.Get("Status_Installing");
            else
                status = Strings.Get("Status_Idle");
            notifyIcon.Text = Truncate(Text + Environment.NewLine + status, 63);

            var working = checking || verifying || state == updateController.DownloadingState || state == updateController.InstallingState;
            animationTimer.Enabled = working && workingIcons.Count > 0;
            if (!working)
            {
                notifyIcon.Icon = state == updateController.InstallWaitState ? attentionIcon : idleIcon;
            }
        }

        private void Animate()
        {
            animationFrame = (animationFrame + 1) % workingIcons.Count;
            notifyIcon.Icon = workingIcons[animationFrame];
        }

        private void UpdateMenu()
        {
            var state = updateController.CurrentState;
            checkMenuItem.Enabled = !checking && (state == updateController.IdleState || state == updateController.InstallWaitState);
            downloadMenuItem.Visible = state == updateController.IdleState && updateController.UpdateManifest != null;
            installMenuItem.Visible = state == updateController.InstallWaitState;
            cancelDownloadMenuItem.Visible = state == updateController.DownloadingState;
            cancelInstallationMenuItem.Visible = state == updateController.InstallWaitState;
        }

        private void UpdateAvailable(UpdateAvailableEventArgs e)
        {
            checking = false;
            ShowStatus();
            if (!e.UpdateAvailable)
            {
                if (e.ManualCheck)
                {
                    ShowDialog(DialogType.NoUpdateFound, Strings.Get("Dialog_NoUpdateFound"));
                }
                return;
            }
            if (updateController.CurrentState != updateController.IdleState)
            {
                return;
            }
            if (e.ManualCheck || updateController.Preferences.SnoozeUpdate <= DateTime.Now)
            {
                ShowDialog(DialogType.UpdateFound, UpdateDescription());
            }
        }

        private void InstallationReady()
        {
            ShowStatus();
            if (updateController.Preferences.AutomaticInstallEnabled && updateController.Preferences.SnoozeInstall <= DateTime.Now)
            {
                ShowDialog(DialogType.Install, UpdateDescription());
            }
            else
            {
                notifyIcon.ShowBalloonTip(5000, Text, Strings.Get("Balloon_InstallReady"), ToolTipIcon.Info);
            }
        }

        private void InstallationReminder()
        {
            if (updateController.CurrentState == updateController.InstallWaitState && updateController.Preferences.SnoozeInstall <= DateTime.Now)
            {
                ShowDialog(DialogType.Install, UpdateDescription());
            }
        }

        private void ShowPendingDialog()
        {
            var state = updateController.CurrentState;
            if (state == updateController.InstallWaitState)
                ShowDialog(DialogType.Install, UpdateDescription());
            else if (state == updateController.IdleState && updateController.UpdateManifest != null)
                ShowDialog(DialogType.UpdateFound, UpdateDescription());
        }

        private string UpdateDescription()
        {
            var manifest = updateController.UpdateManifest;
            if (manifest == null)
            {
                return string.Empty;
            }
            var language = Config.LoadSelectedLanguage();
            var description = manifest.Descriptions?.FirstOrDefault(d => d.Language == language)
                              ?? manifest.Descriptions?.FirstOrDefault(d => d.Language == Config.DefaultLanguage)
                              ?? manifest.Descriptions?.FirstOrDefault();
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Dialog_UpdateDescription"), manifest.ApplicationName, manifest.Version)
                   + (description == null ? string.Empty : Environment.NewLine + Environment.NewLine + description.Text);
        }

        private static string ApplicationName(BlockingApplication application)
        {
            var language = Config.LoadSelectedLanguage();
            return application.Languages?.FirstOrDefault(l => l.Name == language)?.Text
                   ?? application.Languages?.FirstOrDefault()?.Text
                   ?? application.Name;
        }

        private void ShowDialog(DialogType dialogType, string message)
        {
            if (openDialog != null)
            {
                openDialog.Close();
            }
            var dialog = new NotificationDialog(this, dialogType, Text, message);
            dialog.Accepted += DialogAccepted;
            dialog.Canceled += DialogCanceled;
            dialog.FormClosed += (s, e) => { if (openDialog == s) openDialog = null; };
            openDialog = dialog;
            dialog.Show();
        }

        private void DialogAccepted(DialogType dialogType)
        {
            switch (dialogType)
            {
                case DialogType.UpdateFound:
                    updateController.StartDownload();
                    break;
                case DialogType.Install:
                case DialogType.ApplicationIsRunning:
                    updateController.StartInstallation();
                    break;
            }
        }

        private void DialogCanceled(DialogType dialogType)
        {
            switch (dialogType)
            {
                case DialogType.UpdateFound:
                    updateController.Preferences.SnoozeUpdate = DateTime.Now.AddDays(SnoozeDays);
                    updateController.SaveSettings();
                    break;
                case DialogType.Install:
                    updateController.Preferences.SnoozeInstall = DateTime.Now.AddDays(SnoozeDays);
                    updateController.SaveSettings();
                    break;
            }
        }

        private void ShowSettings()
        {
            using (var dialog = new SettingsDialog(updateController.Preferences))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    updateController.SaveSettings();
                    if (updateController.CurrentState is ITimerManagerClient tickingState)
                    {
                        TimerManager.Instance.Setup(tickingState);
                    }
                }
            }
        }

        private static string Truncate(string text, int length) => text.Length <= length ? text : text.Substring(0, length);
    }

    /// <summary>
    /// The translated strings of the resource dictionaries; without the WPF runtime (Mono) they
    /// cannot be loaded and the keys stand in their place.
    /// </summary>
    internal static class Strings
    {
        private static readonly bool loaded = Load();

        private static bool Load()
        {
            try
            {
                new ResourceLoader().Load();
                return true;
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is TypeLoadException)
            {
                LogHandler.Instance.AddError(LogLevel.ApplicationError, "Translated strings could not be loaded, the WPF runtime is missing.", ex);
                return false;
            }
        }

        public static string Get(string key) => loaded ? ResourceLoader.GetStringResource(key) : key;
    }
}
