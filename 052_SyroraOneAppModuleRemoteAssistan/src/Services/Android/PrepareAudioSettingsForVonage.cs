/*
 * Keeps call audio on a private listening device when one is attached during a session.
 * StartListen starts a foreground microphone service. Once per second it then reads the statically
 * imported AudioDevice and checks the Android outputs for a headset-like sink. It picks Handset if
 * one is found and SpeakerPhone otherwise, and writes the mode only when it differs from the
 * device's current mode. StopListen stops the service and disposes the polling subscription, so
 * the two calls are meant to be paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.Content;
using Android.Media;
using Microsoft.Maui.ApplicationModel;
using OpenTok.Android;
using ReactiveUI;
using static OpenTok.Android.AudioDeviceManager;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

public class PrepareAudioSettingsForVonage : IPrepareAudioSettingsForVonageService
{
    /// <summary>
    /// Null when the system service is not an AudioManager; IsHandsetAvailable then sees no devices
    /// and the output falls back to SpeakerPhone.
    /// </summary>
    private readonly AudioManager? _audioManager =
        Platform.AppContext.GetSystemService(Context.AudioService) as AudioManager;

    private IDisposable? _audioDeviceSubscription;

    private bool IsHandsetAvailable()
    {
        // Only output devices are queried, and IsSink then drops any entry that cannot play audio.
        var audioDevices = _audioManager?.GetDevices(GetDevicesTargets.Outputs) ?? [];

        return audioDevices
            .Where(audioDevice => audioDevice.IsSink)
            .Any(audioDevice => GetExpectedAudioTypes().Contains(audioDevice.Type));
    }

    private IList<AudioDeviceType> GetExpectedAudioTypes()
    {
        List<AudioDeviceType> audioTypes =
            [
                AudioDeviceType.BluetoothSco,
                AudioDeviceType.WiredHeadset,
                AudioDeviceType.WiredHeadphones
            ];

        // Hearing aids are counted only on API 28 and above, so a hearing aid on API 27 leaves the
        // speakerphone in use.
        if (OperatingSystem.IsAndroidVersionAtLeast(28))
            audioTypes.Add(AudioDeviceType.HearingAid);

        return audioTypes;
    }

    /// <summary>
    /// Handset routes sound to the attached headset-like device found by IsHandsetAvailable;
    /// SpeakerPhone is the fallback when none is attached.
    /// </summary>
    private BaseAudioDevice.OutputMode ChooseOutputMode(bool shouldUseHandset)
    {
        return shouldUseHandset
            ? BaseAudioDevice.OutputMode.Handset
            : BaseAudioDevice.OutputMode.SpeakerPhone;
    }

    public void StartListen()
    {
        var intent = new Intent(Platform.AppContext, typeof(AndroidForegroundMicrophoneService));
        Platform.AppContext.StartForegroundService(intent);

        // Ticks every second, so plugging or unplugging a headset takes effect within about a
        // second. Ticks before the audio device exists are dropped by WhereNotNull, and the Where
        // step skips SetOutputMode when the mode already matches.
        _audioDeviceSubscription = Observable.Interval(TimeSpan.FromMilliseconds(1000))
                                             .Select(_ => AudioDevice)
                                             .WhereNotNull()
                                             .Select(
                                                 audioDevice => new
                                                 {
                                                     audioDevice,
                                                     isHandsetAvalaible = IsHandsetAvailable()
                                                 })
                                             .Select(
                                                 audioDeviceHandset => new
                                                 {
                                                     audioDeviceHandset.audioDevice,
                                                     chosenOutput = ChooseOutputMode(audioDeviceHandset.isHandsetAvalaible)
                                                 })
                                             .Where(
                                                 audioDeviceOutputMode => !audioDeviceOutputMode.chosenOutput.Equals(
                                                     audioDeviceOutputMode.audioDevice.GetOutputMode()))
                                             .Do(
                                                 audioDeviceOutputMode =>
                                                     audioDeviceOutputMode.audioDevice.SetOutputMode(
                                                         audioDeviceOutputMode.chosenOutput))
                                             .Subscribe();
    }

    public void StopListen()
    {
        var intent = new Intent(Platform.AppContext, typeof(AndroidForegroundMicrophoneService));
        Platform.AppContext.StopService(intent);

        _audioDeviceSubscription?.Dispose();
    }
}
