/*
 * View model for one sound placed in a scene's 2D space: it mirrors an ObservableSoundInScene's
 * coordinates, selection and movement as bindable properties and commands. It listens to
 * PropertyChanged on both the sound and its current movement object and re-raises the names
 * derived from them; when the sound's Movement is replaced, UpdateMovement moves the movement
 * subscription to the new object. Turning movement off or switching its kind stores the old
 * movement in a LastMovementMemo, so turning it back on restores the kind, speed and line end
 * point. While movement is off, the circle and line flags and the speed report the remembered
 * values. Dispose detaches both handlers.
 */
namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using Syrora.SoundStudio.Contracts;
    using Syrora.SoundStudio.Data;
    using Syrora.SoundStudio.Data.Observables;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Localization;
    using Syrora.SoundStudio.Logic.Contracts;
    using Syrora.SoundStudio.Registration;
    using ReactiveUI;

    [Component(Lifecycle.Transient)]
    public sealed class SoundLocationVm : ReactiveObject, IDisposable
    {
	    private static readonly Logger<SoundLocationVm> Logger = new NLogLogger<SoundLocationVm>();

        /// <summary>
        /// Speeds 1, 2 and 4 are the values the next and previous commands cycle through and the
        /// ones MovementSpeedStr names; any other speed shows empty text.
        /// </summary>
        public const int MovementSpeedSlow = 1;
        public const int MovementSpeedMedium = 2;
        public const int MovementSpeedFast = 4;

        private readonly Data.Observables.ObservableSoundInScene sound;
        private readonly IAudiologicalVerificationModeManager audiologicalVerificationModeManager;
        private readonly IUserTrackingInfo userInfo;

        // ViewModel's entity contract mirror
        private NormalCartesianCoordinates2D cartesianStartLocation;
        /// <summary>
        /// The movement object currently subscribed to, kept apart from sound.Movement so the
        /// handler can be removed from the old instance once Movement is replaced.
        /// </summary>
        private Data.Observables.ObservableMovementBase movement;
        private bool isHighlighted;
        private bool isFirst;
        /// <summary>
        /// Holds the movement last turned off or switched away from, for restoring later.
        /// </summary>
        private readonly LastMovementMemo lastMovement = new LastMovementMemo();
        private bool isVisible = true;

        public SoundLocationVm(
	        Data.Observables.ObservableSoundInScene sound, 
	        IAudiologicalVerificationModeManager audiologicalVerificationModeManager,
            IUserTrackingInfo userInfo) 
        {
            this.sound = sound;
            this.audiologicalVerificationModeManager = audiologicalVerificationModeManager;
            this.userInfo = userInfo;
            // Read once here; sound.Movement must not be null, or the subscription below throws.
            this.movement = sound.Movement;

            sound.PropertyChanged += OnSoundPropertyChanged;
            this.movement.PropertyChanged += OnMovementPropertyChanged;
            
            // Converted once here; later changes arrive through the StartingCoordinates
            // notification.
            CartesianStartLocation = new NormalCartesianCoordinates2D(sound.StartingCoordinates);

            ChangeToCircleMovementCommand = new RelayCommand(OnChangeToCircleMovementCommand);
            ChangeToLineMovementCommand = new RelayCommand(OnChangeToLineMovementCommand);
            NextMovementSpeedCommand = new RelayCommand(OnNextMovementSpeedCommand);
            PrevMovementSpeedCommand = new RelayCommand(OnPrevMovementSpeedCommand);
        }

        public NormalCartesianCoordinates2D CartesianStartLocation
        {
            get { return cartesianStartLocation; }
            set { this.RaiseAndSetIfChanged(ref cartesianStartLocation, value); }
        }

        /// <summary>
        /// Built fresh on every read from the sound's current coordinates; raised when Coordinates
        /// changes.
        /// </summary>
        public NormalCartesianCoordinates2D CartesianLocation => 
            new NormalCartesianCoordinates2D(sound.Coordinates);

        [SuppressMessage("ReSharper", "RedundantStringFormatCall")]
        public string AudiologicalVerificationModeSoundDetails
        {
            get
            {
                if (!this.audiologicalVerificationModeManager.AudiologicalVerificationModeEnabled)
                {
                    return string.Empty;
                }

                // Angle must be shown to the Audiologist in not-negative range: i.e. 
                // convert angle keeping resulting mathematical representation of the angle, example: -359 -> +1
                var angle = (this.sound.Coordinates.Angle + 360) % 360;

                // Units other than degrees get no suffix.
                string unitStr = this.sound.Coordinates.AngleUnit == AngleUnit.Degrees ? "°" : string.Empty;

                // Distance has one decimal and angle none; for example, distance 2.345 and angle
                // -90 degrees gives (-90 + 360) % 360 = 270 and "[2.3; 270°] ".
                return string.Format("[{0:F1}; {1:F0}{2}] ", this.sound.Coordinates.Distance, angle, unitStr);
            }
        }

        public bool IsVisible
        {
            get { return this.isVisible; }
            // Raises on every set, even when the value is unchanged, unlike IsHighlighted.
            set
            {
                this.isVisible = value;
                this.RaisePropertyChanged();
            }
        }

        public bool IsFirst
        {
            get { return this.isFirst; }
            set
            {
                this.isFirst = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sound is selected on the 2D sound space, but not necessary displayed within the scene.
        /// </summary>
        /// <value> <c>true</c> if the sound is selected on the 2D sound space; otherwise, <c>false</c>. </value>
        /// <seealso cref="IsVisible"/>
        /// <seealso cref="IsFirst"/>
        /// <seealso cref="IsHighlighted"/>
        public bool IsSelected
        {
            get { return this.sound.IsSelected; }

            // Stored on the sound itself, not in this view model; raises only when the value
            // changes.
            set
            {
                if (this.sound.IsSelected != value)
                {
                    this.sound.IsSelected = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool HasAudioResource => this.sound.Sound.HasAudioResource;

        public bool IsHighlighted
        {
            get { return this.isHighlighted; } 
            set { this.RaiseAndSetIfChanged(ref this.isHighlighted, value); }
        }

        public bool IsMovementDefined
        {
            // True for any movement object other than the empty one.
            get { return !(this.sound.Movement is ObservableEmptyMovement); }
            set
            {
                var movement = this.sound.Movement;
                if (value)
                {
                    // A movement is created only when none is defined. The kind comes from the
                    // memo: a line gets the remembered end coordinates, a circle only the speed,
                    // and the speed defaults to slow when none was remembered. For example, a line
                    // at speed 4 turned off and then on again comes back as a line at speed 4 with
                    // the same end point.
                    if (movement == null || movement is ObservableEmptyMovement)
                    {
                        if (this.lastMovement.IsLine)
                        {
                            this.sound.ChangeToLineMovement(this.lastMovement.Speed ?? MovementSpeedSlow, null, this.lastMovement.EndCoordinates);
                        }
                        else
                        {
                            this.sound.ChangeToCircleMovement(this.lastMovement.Speed ?? MovementSpeedSlow);
                        }
                    }

					// Logged after the movement is created, so the trace shows the new movement.
					Logger.TraceUser(this.userInfo.UserId, "Movement on", this.sound.Movement.ToString(), "UserActivity");
				}
                else
                {
                    // Already off: nothing to remember, so no property change is raised.
                    if (movement == null || movement is ObservableEmptyMovement)
                    {
                        return;
                    }

                    // The memo is filled before the movement is replaced, so the current kind and
                    // speed are captured.
                    this.lastMovement.RememberMovement(this.sound);
                    this.sound.ChangeToEmptyMovement();

                    Logger.TraceUser(this.userInfo.UserId, "Movement off", this.lastMovement.ToString(), "UserActivity");
                }

                this.RaisePropertyChanged();
                // Speed is raised too, because with movement off MovementSpeed reads from the memo
                // instead.
                this.RaisePropertyChanged(nameof(this.MovementSpeed));
                this.RaisePropertyChanged(nameof(this.MovementSpeedStr));
            }
        }

        public bool IsCircleMovement
        {
            get
            {
                bool isEmptyMovement = this.sound.Movement is ObservableEmptyMovement;
                // While movement is off, reports the remembered kind so the UI shows what turning
                // movement on would restore; with nothing remembered, both this and IsLineMovement
                // are false.
                return this.sound.Movement is ObservableCircleMovement ||
                       isEmptyMovement && this.lastMovement.WasRemembered && !this.lastMovement.IsLine;
            }
        }

        public bool IsLineMovement
        {
            get
            {
                bool isLineMovement = this.sound.Movement is ObservableLineMovement;
                bool isEmptyMovement = this.sound.Movement is ObservableEmptyMovement;
                return isLineMovement || isEmptyMovement && this.lastMovement.WasRemembered && this.lastMovement.IsLine;
            }
        }

        public int MovementSpeed
        {
            get
            {
                // With movement off, this gives the remembered speed, or 0 when none was
                // remembered; 0 maps to empty text in MovementSpeedStr.
                if (this.sound.Movement is ObservableEmptyMovement)
                {
                    return this.lastMovement.Speed ?? 0;
                }

                return this.sound.Movement.Speed;
            }
        }

        public ILocalized<string> MovementSpeedStr
        {
            get
            {
                switch (this.MovementSpeed)
                {
                    case MovementSpeedSlow:
                        return ScenesResources.Current.SceneEditorViewSoundMovementSlowText;

                    case MovementSpeedMedium:
                        return ScenesResources.Current.SceneEditorViewSoundMovementMediumText;

                    case MovementSpeedFast:
                        return ScenesResources.Current.SceneEditorViewSoundMovementFastText;

                    default:
                        return string.Empty.ToConstantLocalized();
                }
            }
        }

        public RelayCommand ChangeToCircleMovementCommand { get; }

        public RelayCommand ChangeToLineMovementCommand { get; }

        public RelayCommand NextMovementSpeedCommand { get; }

        public RelayCommand PrevMovementSpeedCommand { get; }

        public ObservableSoundInScene Sound => this.sound;

        public ILocalized<string> Title => this.sound.Title;

        public ILocalized<string> ToolTip
        {
            get
            {
                // The derived text is recomputed from the title through GetToolTipText.
                if (this.HasAudioResource)
                {
                    return this.Title.ToDeriveLocalized(this.GetToolTipText);
                }

                // Without an audio file, the current tooltip text is formatted into the
                // missing-file template.
                return string.Format(ScenesResources.Current.SceneEditorViewMissingFileToolTip.Value, this.Title.ToDeriveLocalized(this.GetToolTipText).Value).ToConstantLocalized();
            }
        }

        public void Dispose()
        {
            this.sound.PropertyChanged -= this.OnSoundPropertyChanged;
            // Detaches from the movement last subscribed, which UpdateMovement keeps in step with
            // sound.Movement.
            this.movement.PropertyChanged -= this.OnMovementPropertyChanged;
        }

        private void OnChangeToCircleMovementCommand()
        {
            if (this.sound.Movement is ObservableCircleMovement)
            {
                // it is already there
                return;
            }

            // Remembers the outgoing movement so its speed carries over. When the outgoing
            // movement is empty, the memo keeps its earlier speed, and slow is used if there was
            // none. The flags refresh when the sound reports Movement changed and UpdateMovement
            // runs.
            this.lastMovement.RememberMovement(this.sound);
            this.sound.ChangeToCircleMovement(this.lastMovement.Speed ?? MovementSpeedSlow);
        }

        private void OnChangeToLineMovementCommand()
        {
            if (this.sound.Movement is ObservableLineMovement)
            {
                // it is already there
                return;
            }

            this.lastMovement.RememberMovement(this.sound);
            // The speed fallback 1 equals MovementSpeedSlow. End coordinates are passed as null
            // here, while restoring through IsMovementDefined passes the remembered end point.
            this.sound.ChangeToLineMovement(
                this.lastMovement.Speed ?? 1,
                null,
                endCoordinates: null);
        }

        private void OnNextMovementSpeedCommand()
        {
            if (this.sound.Movement == null)
            {
                return;
            }

            // Cycles 1 → 2 → 4 → 1; any other current speed, such as 0 or 3, goes to slow.
            if (this.sound.Movement.Speed == MovementSpeedSlow)
            {
                this.sound.UpdateMovementSpeed(MovementSpeedMedium);
            }
            else if (this.sound.Movement.Speed == MovementSpeedMedium)
            {
                this.sound.UpdateMovementSpeed(MovementSpeedFast);
            }
            else
            {
                this.sound.UpdateMovementSpeed(MovementSpeedSlow);
            }

            this.RaisePropertyChanged(nameof(this.MovementSpeed));
            this.RaisePropertyChanged(nameof(this.MovementSpeedStr));
        }

        private void OnPrevMovementSpeedCommand()
        {
            if (this.sound.Movement == null)
            {
                return;
            }

            // Cycles 4 → 2 → 1 → 4; any other current speed goes to fast.
            if (this.sound.Movement.Speed == MovementSpeedFast)
            {
                this.sound.UpdateMovementSpeed(MovementSpeedMedium);
            }
            else if (this.sound.Movement.Speed == MovementSpeedMedium)
            {
                this.sound.UpdateMovementSpeed(MovementSpeedSlow);
            }
            else
            {
                this.sound.UpdateMovementSpeed(MovementSpeedFast);
            }

            this.RaisePropertyChanged(nameof(this.MovementSpeed));
            this.RaisePropertyChanged(nameof(this.MovementSpeedStr));
        }

        private void OnSoundPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Title and IsSelected use this view model's names, which match the sound's names
                // because nameof yields only the member name.
                case nameof(this.Title):
                    this.RaisePropertyChanged(nameof(this.Title));
                    break;
                case nameof(this.IsSelected):
                    this.RaisePropertyChanged(nameof(this.IsSelected));
                    break;
                case nameof(this.sound.Coordinates):
                    this.RaisePropertyChanged(nameof(this.CartesianLocation));
                    this.RaisePropertyChanged(nameof(this.AudiologicalVerificationModeSoundDetails));
                    break;
                case nameof(this.sound.StartingCoordinates):
                    // Assigning through the property raises CartesianStartLocation only when the
                    // converted value differs.
                    this.CartesianStartLocation = new NormalCartesianCoordinates2D(sound.StartingCoordinates);
                    break;
                case nameof(this.sound.Movement):
                    this.UpdateMovement();
                    break;
            }
        }

        private void UpdateMovement()
        {
            // The old movement is detached before the field is replaced; otherwise its handler
            // would stay attached to an object no longer in use.
            this.movement.PropertyChanged -= this.OnMovementPropertyChanged;

            this.movement = this.sound.Movement;

            this.movement.PropertyChanged += this.OnMovementPropertyChanged;
            
            // Every property derived from the movement is raised, because the kind, speed and
            // tooltip can all change with a new movement object.
            this.RaisePropertyChanged(nameof(this.IsMovementDefined));
            this.RaisePropertyChanged(nameof(this.IsCircleMovement));
            this.RaisePropertyChanged(nameof(this.IsLineMovement));
            this.RaisePropertyChanged(nameof(this.MovementSpeed));
            this.RaisePropertyChanged(nameof(this.MovementSpeedStr));
            this.RaisePropertyChanged(nameof(this.ToolTip));
        }

        private void OnMovementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only end-point and speed changes affect what this view model shows; other
                // movement properties are ignored.
                case nameof(ObservableLineMovement.EndCoordinates):
                case nameof(ObservableMovementBase.Speed):
                    this.RaisePropertyChanged(nameof(this.ToolTip));
                    this.RaisePropertyChanged(nameof(this.MovementSpeed));
                    this.RaisePropertyChanged(nameof(this.MovementSpeedStr));
                    break;
            }
        }

        private string GetToolTipText(string title)
        {
            if (this.Sound.Movement is ObservableEmptyMovement)
            {
                return title;
            }

            string speedStr;
            // Buckets by threshold rather than exact value: 1 gives slow, 2 medium and 4 fast, and
            // an in-between speed such as 3 gives medium here, while MovementSpeedStr shows empty
            // text for it.
            if (this.Sound.Movement.Speed <= 1.5)
            {
                speedStr = ScenesResources.Current.SceneEditorViewSoundMovementSlowText.Value;
            }
            else if (this.Sound.Movement.Speed <= 3)
            {
                speedStr = ScenesResources.Current.SceneEditorViewSoundMovementMediumText.Value;
            }
            else
            {
                speedStr = ScenesResources.Current.SceneEditorViewSoundMovementFastText.Value;
            }

            return title + " " + string.Format(ScenesResources.Current.SceneEditorViewSoundMovementToolTipText.Value, speedStr);
        }

        /// <summary>
        /// Takes only the sound; the other two constructor arguments are not parameters of the
        /// delegate.
        /// </summary>
        public delegate SoundLocationVm Factory(Data.Observables.ObservableSoundInScene sound);
        
        private sealed class LastMovementMemo
        {
            public bool WasRemembered { get; private set; }
            public bool IsLine { get; private set; }
            public int? Speed { get; private set; }
            public PolarHCPCoordinates2D StartingCoordinates { get; private set; }
            public PolarHCPCoordinates2D EndCoordinates { get; private set; }

            /// <summary>
            /// Starting coordinates are always stored, but the kind, speed and end point change
            /// only for a line or circle movement; an empty or other movement leaves the earlier
            /// values in place.
            /// </summary>
            public void RememberMovement(ObservableSoundInScene sound)
            {
                this.StartingCoordinates = sound.StartingCoordinates;

                if (sound.Movement is ObservableLineMovement lineMovement)
                {
                    this.RememberMovementCore(lineMovement);
                }
                else if (sound.Movement is ObservableCircleMovement circleMovement)
                {
                    this.RememberMovementCore(circleMovement);
                }
            }

            private void RememberMovementCore(ObservableLineMovement lineMovement)
            {
                this.IsLine = true;
                this.WasRemembered = true;
                this.Speed = lineMovement.Speed;
                this.EndCoordinates = lineMovement.EndCoordinates;
            }

            /// <summary>
            /// EndCoordinates is not cleared, so a line end point stored earlier stays in the memo.
            /// </summary>
            private void RememberMovementCore(ObservableCircleMovement circleMovement)
            {
                this.IsLine = false;
                this.WasRemembered = true;
                this.Speed = circleMovement.Speed;
            }
        }
    }
}
