namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    public partial class DeviceSelectStepVm
    {
        /// <summary>
        /// The details of the selected device (its stored speaker setup) are shown when the device has one.
        /// </summary>
        private void UpdateSelectedDeviceDetailsVisibility()
        {
            SelectedDeviceDetailsVisible = AudioDeviceSelector.SelectedDevice != null && selectedDeviceData != null;
        }
    }
}
