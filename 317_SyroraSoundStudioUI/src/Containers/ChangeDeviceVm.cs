/*
 * Lets the user pick an audio output device. While open, it mirrors the device service's active
 * devices into a bound list, preselects a device, and reports whether that device has a stored
 * calibration. OnOpen subscribes to device-change events on the UI thread and fills the list.
 * OnClose disposes that subscription, so it relies on OnOpen having run first. Choosing writes the
 * selection back to the service and raises CloseRequested; the other command shuts down the
 * application's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Autofac;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Observables;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Containers
{
    [Component(Lifecycle.Transient, Ownership.External)]
    public class ChangeDeviceVm : LifetimeAwareViewModel
    {
        private readonly RelayCommand chooseCommand;
        private readonly RelayCommand shutdownApplicationCommand;
        private readonly IAudioDeviceService audioDeviceService;
        private readonly IUnifiedDataRepository dataRepository;
        private readonly ObservableCollection<IAudioDevice> devices;
        private IAudioDevice selectedDevice;
        private IDisposable devicesChangedDisposable;

        public ChangeDeviceVm(IAudioDeviceService audioDeviceService, IUnifiedDataRepository dataRepository)
        {
            this.audioDeviceService = audioDeviceService;
            this.dataRepository = dataRepository;
            chooseCommand = new RelayCommand(OnChooseCommand);
            shutdownApplicationCommand = new RelayCommand(OnShutdownApplicationCommand);
            devices = new ObservableCollection<IAudioDevice>();
        }

        public event EventHandler CloseRequested;

        public IList<IAudioDevice> Devices
        {
            get { return devices; }
        }

        public bool IsAnyDeviceAvailable
        {
            get { return Devices.Any(); }
        }

        public IAudioDevice SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedDevice, value);
                // SelectedDeviceConfigured is computed from selectedDevice, so its change
                // notification is raised on every set.
                this.RaisePropertyChanged(nameof(SelectedDeviceConfigured));
            }
        }

        public bool SelectedDeviceConfigured
        {
            get
            {
                var data = dataRepository.AudioData;
                if (data == null || selectedDevice == null)
                    return false;

                // SingleOrDefault gives null when no stored configuration matches the device id,
                // and throws if more than one does.
                var deviceConfiguration = data.Devices.SingleOrDefault(d => d.AudioDeviceId == selectedDevice.DeviceId);
                // A calibration kind equal to the enum's default value counts as not configured.
                if (deviceConfiguration == null || deviceConfiguration.CalibrationKind == default(SpeakerCalibrationKind))
                    return false;

                return true;
            }
        }

        public ICommand ChooseCommand
        {
            get { return chooseCommand; }
        }

        public ICommand ShutdownApplicationCommand
        {
            get { return shutdownApplicationCommand; }
        }

        public override void OnOpen()
        {
            base.OnOpen();

            // Marshalling to the main thread matters because the handler refills the bound
            // ObservableCollection.
            devicesChangedDisposable = Observable.FromEventPattern(eh => audioDeviceService.DevicesChanged += eh, eh => audioDeviceService.DevicesChanged -= eh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnDevicesChanged);

            RefreshDevices();
        }

        public override void OnClose()
        {
            base.OnClose();

            devicesChangedDisposable.Dispose();
        }

        public void RefreshDevices()
        {
            // The list is rebuilt from scratch on every refresh rather than diffed.
            devices.Clear();
            devices.AddRange(audioDeviceService.ActiveDevices);
            // The service's current device is kept only while it is still active. Otherwise the
            // first listed device is chosen, or null when the list is empty; null makes
            // SelectedDeviceConfigured false and the choose command a no-op.
            SelectedDevice = audioDeviceService.CurrentDevice != null && audioDeviceService.CurrentDevice.IsActive ? audioDeviceService.CurrentDevice : devices.FirstOrDefault();
            // IsAnyDeviceAvailable is derived from the list, so it needs an explicit notification
            // after the refill.
            this.RaisePropertyChanged(nameof(IsAnyDeviceAvailable));
        }

        private void OnDevicesChanged(EventPattern<object> arg)
        {
            RefreshDevices();
        }

        private void OnChooseCommand()
        {
            // With no selection the dialog stays open and the service is left unchanged.
            if (selectedDevice != null)
            {
                audioDeviceService.CurrentDevice = selectedDevice;
                RequestClose();
            }
        }

        private void OnShutdownApplicationCommand()
        {
            // Shutting down the dispatcher ends the application's UI thread instead of just
            // closing this dialog.
            Application.Current.Dispatcher.InvokeShutdown();
        }

        private void RequestClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
