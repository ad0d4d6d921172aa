/*
 * Exposes the audio device service's active devices and current device for binding, and turns the
 * selected device's speaker configuration into a list of selectable speaker counts. Setting the
 * device writes through to the service, falls back to the service's default device on null, and
 * resets the speaker count to the largest available value. OnOpen subscribes one handler to both
 * the device-list and current-device events, moves it to the main thread, and re-raises the
 * affected property notifications. OnClose disposes that subscription, so the calls are meant to
 * come in OnOpen/OnClose pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration
{
    [Component]
    public sealed class AudioDeviceSelectorVm : LifetimeAwareViewModel
    {
        private readonly IAudioDeviceService audioDeviceService;
        private int selectedNumberOfSpeakers;
        private IDisposable devicesChangedSubscription;

        public AudioDeviceSelectorVm(IAudioDeviceService audioDeviceService)
        {
            this.audioDeviceService = audioDeviceService;
            // Starts at the current device's full speaker count, the last item of the range 1..n;
            // with no device or no speakers the range is empty and LastOrDefault gives 0.
            SelectedNumberOfSpeakers = AvailableNumberOfSpeakers.LastOrDefault();
        }

        public IEnumerable<IAudioDevice> AvailableDevices => audioDeviceService.ActiveDevices;

        public IAudioDevice SelectedDevice
        {
            get { return audioDeviceService.CurrentDevice; }
            set
            {
                // Re-selecting the same device is a no-op, so the user's chosen speaker count is
                // not reset to the maximum.
                if (audioDeviceService.CurrentDevice != value)
                {
                    if (value == null)
                    {
                        value = audioDeviceService.DefaultDevice;
                    }

                    audioDeviceService.CurrentDevice = value;
                    // The speaker list is announced before the count is reset, so a bound list
                    // already holds the new range when the new selection arrives. For example, a
                    // switch to a 6-speaker device yields 1..6 and selects 6.
                    this.RaisePropertyChanged(nameof(AvailableNumberOfSpeakers));
                    SelectedNumberOfSpeakers = AvailableNumberOfSpeakers.LastOrDefault();
                    this.RaisePropertyChanged();
                }
            }
        }

        public IEnumerable<int> AvailableNumberOfSpeakers
        {
            get
            {
                // CreateConfiguration runs on every read, so each access rebuilds the range from
                // the current device; a null device gives an empty range.
                var numberOfSpeakers = SelectedDevice?.CreateConfiguration().Speakers.Count ?? 0;
                return Enumerable.Range(1, numberOfSpeakers);
            }
        }

        public int SelectedNumberOfSpeakers
        {
            get => selectedNumberOfSpeakers;
            set => this.RaiseAndSetIfChanged(ref selectedNumberOfSpeakers, value);
        }

        public override void OnOpen()
        {
            base.OnOpen();
            // A single handler is attached to both service events; disposing the subscription runs
            // the second lambda and detaches it from both.
            devicesChangedSubscription = Observable.FromEventPattern(eh =>
                                                                                   {
                                                                                       audioDeviceService.DevicesChanged += eh;
                                                                                       audioDeviceService.CurrentDeviceChanged += eh;
                                                                                   },
                                                                                   eh =>
                                                                                   {
                                                                                       audioDeviceService.DevicesChanged -= eh;
                                                                                       audioDeviceService.CurrentDeviceChanged -= eh;
                                                                                   })
                                                   .ObserveOn(RxApp.MainThreadScheduler)
                                                   .Subscribe(OnAudioDevicesChanged);
        }

        public override void OnClose()
        {
            // The null check lets OnClose run without a prior OnOpen, and clearing the field lets
            // a later OnOpen start a new subscription.
            devicesChangedSubscription?.Dispose();
            devicesChangedSubscription = null;
            base.OnClose();
        }

        /// <summary>
        /// The event arguments are ignored, because any device change may affect all three bound
        /// properties.
        /// </summary>
        private void OnAudioDevicesChanged(System.Reactive.EventPattern<object> e)
        {
            this.RaisePropertyChanged(nameof(SelectedDevice));
            this.RaisePropertyChanged(nameof(AvailableDevices));
            this.RaisePropertyChanged(nameof(AvailableNumberOfSpeakers));
        }
    }
}
