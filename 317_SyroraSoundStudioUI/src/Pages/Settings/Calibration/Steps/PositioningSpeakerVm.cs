/*
 * Models one speaker during calibration positioning: where it sits around the listening point, the
 * sound level entered for it, and whether it counts as calibrated. Its starting position comes
 * from the stored speaker when a distance was saved, and otherwise from a per-layout table of
 * default angles at the maximum distance. Every position change passes through TruncatePostion,
 * which clamps distance in manual mode and pins it to the maximum in automatic mode. Dragging, the
 * done command and IsCalibrated steer the base class's IsPlaying flag, and PlayJingleSound waits
 * for the shared calibration jingle to report that playback finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autofac;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using ReactiveUI;
using XD = System.Collections.Generic.Dictionary<int, System.Collections.Generic.IDictionary<int, double>>;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>
    /// This class represents speaker in CalibrationPositioningStepVm.
    /// It may be validated, positioned and play when calibrating automatically.
    /// </summary>
    [Component]
    public class PositioningSpeakerVm : SpeakerVm
    {
        private readonly bool isManual;

        /// <summary>
        /// Maps a channel count to a table of channel number to default angle in degrees; only
        /// layouts with 1, 2, 4, 6 or 8 channels are present.
        /// </summary>
        private static readonly XD DefaultPositions = PrepareDefaultPositions();

        /// <summary>
        /// Inches per meter, used to show manual distances in inches.
        /// </summary>
        public const double MeterToInchesFactor = 39.3700787;

        public const double MaxSpeakerDistance = 3.1;

        public const double MaxSpeakerAreaDistance = 3.5;

        /// <summary>
        /// The smallest possible distance from the HCP for manual setup - when volume is adjustable.
        /// </summary>
        public const double MinSpeakerDistance = 0.5;
        /// <summary>
        /// Bounds in dB for an entered sound level; IsValid and InvalidVolumeErrorMessage both use
        /// this pair.
        /// </summary>
        public const double MinSoundLevel = 60;
        public const double MaxSoundLevel = 100;

        private PolarHCPCoordinates2D position;
        private double? volume;
        private bool isDragged;
        private bool wasPlaying;
        private bool isCalibrated;
        private readonly ObservableHcpData hcpData;

        public PositioningSpeakerVm(IPlayerRemoteControl player, IUnifiedDataRepository unifiedDataRepository,
            ObservableSpeaker speaker, int channelNumber, int displayNumber, int maximumChannels, bool isManual)
            : base(player, unifiedDataRepository, channelNumber, displayNumber)
        {
            // Assigned before Position is set, because the Position setter calls TruncatePostion,
            // which reads isManual.
            this.isManual = isManual;

            // A positive stored distance is taken as an existing calibration, so its saved
            // distance, angle and volume are restored.
            if (speaker.DistanceMeters > 0)
            {
                // Speaker already calibrated
                Position = new PolarHCPCoordinates2D(speaker.DistanceMeters, speaker.AngleDegrees);
                Volume = speaker.VolumeDb;
            }
            else
            {
                // These indexers throw KeyNotFoundException when maximumChannels is not one of the
                // table's layouts or channelNumber is missing from that layout.
                IDictionary<int, double> defaultPositions = DefaultPositions[maximumChannels];
                Position = new PolarHCPCoordinates2D(MaxSpeakerDistance, defaultPositions[channelNumber]);
            }

            // The command's availability follows IsValid; Volume's setter raises IsValid, which
            // this observable picks up.
            ReactiveCommand<object> done = this.ObservableForProperty(s => s.IsValid)
                .Select(_ => _.Value)
                .ToCommand();

            // Executing the command marks the speaker calibrated, which also stops it playing.
            done.Subscribe(_ => { IsCalibrated = true; });
            DoneCommand = done;
            hcpData = unifiedDataRepository.HcpData;
        }

        private static Dictionary<int, IDictionary<int, double>> PrepareDefaultPositions()
        {
            return new Dictionary<int, IDictionary<int, double>>
                {
                    {
                        1, DefaultAudioSetups.DefaultSetupFor(1).Speakers
                            .ToDictionary(s => s.ChannelNumber, s => s.AngleDegrees)
                    },
                    {
                        2, DefaultAudioSetups.DefaultSetupFor(2).Speakers
                            .ToDictionary(s => s.ChannelNumber, s => s.AngleDegrees)
                    },
                    {
                        4, DefaultAudioSetups.DefaultSetupFor(4).Speakers
                            .ToDictionary(s => s.ChannelNumber, s => s.AngleDegrees)
                    },
                    {
                        6, DefaultAudioSetups.DefaultSetupFor(6).Speakers
                            .ToDictionary(s => s.ChannelNumber, s => s.AngleDegrees)
                    },
                    {
                        8, DefaultAudioSetups.DefaultSetupFor(8).Speakers
                            .ToDictionary(s => s.ChannelNumber, s => s.AngleDegrees)
                    },
                };
        }

        public BaseCoordinates2D Position
        {
            get => position;
            set
            {
                // Every assigned position is normalised before it is stored, so readers never see
                // an out-of-range distance; the hint text depends on the distance and is
                // re-announced.
                var posPolar = TruncatePostion(value);
                this.RaiseAndSetIfChanged(ref position, posPolar);
                this.RaisePropertyChanged(nameof(HintValueText));
            }
        }

        public string HintValueText
        {
            get
            {
                // Manual mode shows the distance from the listening point in the scene's unit;
                // automatic mode shows the entered volume instead, so 72.46 becomes "72.5 dB", and
                // a missing volume shows just "dB".
                if (IsManual)
                {
                    switch (hcpData.SceneUnits)
                    {
                        case MeasurementUnits.Meters:
                            return $"{((PolarHCPCoordinates2D)Position).Distance * MaxSoundLevel:N0} cm";
                        case MeasurementUnits.Feet:
                            return $"{((PolarHCPCoordinates2D)Position).Distance * MeterToInchesFactor:N0} in";
                        default:
                            // Any unit other than meters or feet makes the getter throw.
                            throw new InvalidOperationException($"Unsupported MeasurementUnits value. '{hcpData.SceneUnits}'");
                    }
                }
                else
                {
                    return Volume.HasValue ? $"{Volume:N1} dB" : "dB";
                }
            }
        }

        public double? Volume
        {
            get => volume;
            set
            {
                this.RaiseAndSetIfChanged(ref volume, value);
                this.RaisePropertyChanged(nameof(IsValid));
            }
        }

        public bool IsDragged
        {
            get => isDragged;
            set
            {
                // Starting a drag remembers whether the speaker was playing and forces playback
                // on; releasing restores that state, and in manual mode a release counts as
                // finishing the speaker.
                if (value)
                {
                    wasPlaying = IsPlaying;
                    IsPlaying = true;
                }
                else
                {
                    IsPlaying = wasPlaying;
                    if (isManual)
                    {
                        IsCalibrated = true;
                    }
                }
                this.RaiseAndSetIfChanged(ref isDragged, value);
            }
        }

        public bool IsManual => isManual;

        public ICommand DoneCommand { get; }

        public bool IsCalibrated
        {
            get => isCalibrated;
            set
            {
                // Becoming calibrated turns playback off; clearing the flag leaves playback
                // unchanged.
                if (value)
                {
                    IsPlaying = false;
                }
                this.RaiseAndSetIfChanged(ref isCalibrated, value);
            }
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||: manual mode and a missing volume always pass,
        /// otherwise the level must lie within 60..100, so 55 fails and 75 passes.
        /// </summary>
        public bool IsValid => isManual || !Volume.HasValue || Volume >= MinSoundLevel && Volume <= MaxSoundLevel;

        /// <summary>
        /// DisplayNumber is formatted into the localized template, so the message shows the
        /// user-facing number rather than the channel number.
        /// </summary>
        public ILocalized<string> ChannelIsPlayingMessage => SettingsResources.Current.CalibrationViewChannelIsPlayingNowMessage
            .ToDeriveLocalized(s => string.Format(s, DisplayNumber));

        public ILocalized<string> ChannelIsReadyMessage => SettingsResources.Current.CalibrationViewChannelIsReadyToPlayMessage
            .ToDeriveLocalized(s => string.Format(s, DisplayNumber));

        public ILocalized<string> InvalidVolumeErrorMessage => SettingsResources.Current.SettingsSonometerWrongValue
            .ToDeriveLocalized(s => string.Format(s, MinSoundLevel, MaxSoundLevel));

        public ILocalized<string> SpeakerBeingCalibratedHelpHeader => SettingsResources.Current.SpeakerBeingCalibratedHelpHeader;
        public ILocalized<string> SpeakerBeingCalibratedHelpText => SettingsResources.Current.SpeakerBeingCalibratedHelpText;

        public ILocalized<string> SpeakerBeingCalibratedManuallyHelpHeader => SettingsResources.Current.SpeakerBeingCalibratedManuallyHelpHeader;
        public ILocalized<string> SpeakerBeingCalibratedManuallyHelpContents => SettingsResources.Current.SpeakerBeingCalibratedManuallyHelpContents;

        public async Task PlayJingleSound(CancellationToken token)
        {
            // The flag is cleared in finally, so it resets whether the jingle finishes, the token
            // cancels the wait, or the wait throws.
            IsPlayingJingle = true;

            var finishedObservable = Observable
                .FromEventPattern(h => SpeakerVm.CalibrationJingle.PlaybackFinished += h, h => SpeakerVm.CalibrationJingle.PlaybackFinished -= h);

            try
            {
                using (finishedObservable.Subscribe(_ => { }))
                {
                    // Completes on the first PlaybackFinished event raised after subscribing;
                    // cancelling the token ends the wait with a cancellation exception.
                    await finishedObservable.FirstAsync().ToTask(token);
                }
            }
            finally
            {
                IsPlayingJingle = false;
            }
        }

        private PolarHCPCoordinates2D TruncatePostion(BaseCoordinates2D coords)
        {
            // Converts whatever coordinate type was given into polar form before clamping.
            var point = new PolarHCPCoordinates2D(coords);
            if (isManual)
            {
                // Manual distance is clamped to 0.5..3.1 m with the angle kept, so 4.0 becomes 3.1
                // and 0.2 becomes 0.5.
                return new PolarHCPCoordinates2D(Math.Max(MinSpeakerDistance, Math.Min(point.Distance, MaxSpeakerDistance)), point.Angle);
            }
            // Automatic mode ignores the given distance and always places the speaker at 3.1 m
            // with the same angle, so a restored distance is replaced as well.
            return new PolarHCPCoordinates2D(MaxSpeakerDistance, point.Angle);
        }

        /// <summary>
        /// Takes the constructor's last five parameters, letting a container such as Autofac supply
        /// the player and repository.
        /// </summary>
        public delegate PositioningSpeakerVm Factory(ObservableSpeaker speaker, int channelNumber,
            int displayNumber, int maximumChannels, bool isManual);
    }
}
