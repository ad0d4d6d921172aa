/*
 * Dialog view model that wraps a ChangeDeviceVm for picking an audio device and closes with Yes to
 * calibrate now or No otherwise. It opens the inner view model and listens for its CloseRequested
 * event while the dialog is open, then unsubscribes before closing it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Containers;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Dialogs.ChangeDevice
{
    
    [Component(Lifecycle.Transient, Ownership.External)]
    public sealed class ChangeDeviceDialogVm : DialogViewModel
    {
        private readonly RelayCommand calibrateNowCommand;
        private readonly RelayCommand calibrateLaterCommand;
        private readonly IAudioDeviceService audioDeviceService;

        public ChangeDeviceDialogVm(ChangeDeviceVm changeDeviceVm, IAudioDeviceService audioDeviceService)
        {
            this.audioDeviceService = audioDeviceService;
            ChangeDeviceVm = changeDeviceVm;

            calibrateNowCommand = new RelayCommand(OnCalibrateNowCommand);
            calibrateLaterCommand = new RelayCommand(OnCalibrateLaterCommand);
        }

        public ChangeDeviceVm ChangeDeviceVm { get; }

        public ICommand CalibrateNowCommand { get { return calibrateNowCommand; } }
        public ICommand CalibrateLaterCommand { get { return calibrateLaterCommand; } }

        public override void OnOpen()
        {
            base.OnOpen();

            ChangeDeviceVm.OnOpen();
            // Attached after the inner view model opens and detached in OnClose before it closes.
            ChangeDeviceVm.CloseRequested += OnChangeDeviceVmCloseRequested;
        }

        public override void OnClose()
        {
            base.OnClose();
            ChangeDeviceVm.CloseRequested -= OnChangeDeviceVmCloseRequested;
            ChangeDeviceVm.OnClose();
        }

        /// <summary>
        /// Always returns false; the handlers below close the dialog by calling RequestClose with
        /// true instead.
        /// </summary>
        public override bool CanClose()
        {
            return false;
        }

        /// <summary>
        /// Closes with Yes even without a selection, leaving the service's current device
        /// unchanged.
        /// </summary>
        private void OnCalibrateNowCommand()
        {
            if (ChangeDeviceVm.SelectedDevice != null)
            {
                audioDeviceService.CurrentDevice = ChangeDeviceVm.SelectedDevice;
            }

            Result = DialogResult.Yes;
            RequestClose(true);
        }

        /// <summary>
        /// Does nothing when no device is selected, so the dialog stays open.
        /// </summary>
        private void OnCalibrateLaterCommand()
        {
            if (ChangeDeviceVm.SelectedDevice != null)
            {
                audioDeviceService.CurrentDevice = ChangeDeviceVm.SelectedDevice;

                Result = DialogResult.No;
                RequestClose(true);
            }            
        }

        /// <summary>
        /// A close from the inner view model ends the dialog with No and keeps the current device.
        /// </summary>
        private void OnChangeDeviceVmCloseRequested(object sender, EventArgs e)
        {
            Result = DialogResult.No;
            RequestClose(true);
        }
    }
}
