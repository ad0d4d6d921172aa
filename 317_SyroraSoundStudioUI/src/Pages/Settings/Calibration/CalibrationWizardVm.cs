/*
 * Runs the calibration steps as a state machine: one CalibrationStepVm is current at a time,
 * looked up by its Step value, and a single CalibrationState is handed to each step on entry.
 * Steps write their choices into that state when left with isMoveNext true. EnterStep and
 * ExitCurrentStep pair the step's PropertyChanged subscription with OnEnter and OnExit, so
 * MoveNextCommand's enablement follows the current step's CanMoveNext. Leaving the positioning
 * step turns the state into a configuration, makes it current, saves it and restarts. Device
 * changes arrive through an Rx subscription that lives from OnOpen to OnClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Contracts.Dialogs;
using Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration
{
    /// <summary>
    /// The speaker calibration tab: leads through the calibration steps from the device selection
    /// to the positioning of the speakers, and saves the result as the device's configuration.
    /// </summary>
    [Component]
    public sealed class CalibrationWizardVm : SettingsTabVm
    {
        private readonly IDictionary<CalibrationStep, CalibrationStepVm> steps;
        private readonly IAudioSettingsManager audioSettings;
        private readonly IAudioDeviceService audioDeviceService;
        private readonly ISettingsDialogFactory settingsDialogs;
        private readonly RelayCommand moveNextCommand;
        private CalibrationState calibrationState;
        private CalibrationStepVm currentStep;
        private IDisposable currentDeviceSubscription;

        public CalibrationWizardVm(
            DeviceSelectStepVm deviceSelect,
            MethodSelectStepVm methodSelect,
            SpeakerIdentifyStepVm speakerIdentify,
            CalibrationPositioningStepVm speakerPositioning,
            FaceDirectionSelectStepVm faceDirectionSelect,
            IAudioSettingsManager audioSettings,
            IAudioDeviceService audioDeviceService,
            ISettingsDialogFactory settingsDialogs)
        {
            // ToDictionary throws if two steps report the same Step, and EnterStep throws for a
            // Step that has no entry here.
            steps = new CalibrationStepVm[] { deviceSelect, methodSelect, speakerIdentify, speakerPositioning, faceDirectionSelect }.ToDictionary(s => s.Step);
            this.audioSettings = audioSettings;
            this.audioDeviceService = audioDeviceService;
            this.settingsDialogs = settingsDialogs;
            // The guard reads currentStep, so the command must be told to re-query it whenever the
            // step or its CanMoveNext changes.
            moveNextCommand = new RelayCommand(MoveNext, () => currentStep?.CanMoveNext == true);
            StartOverCommand = new RelayCommand(StartOver);
        }

        public CalibrationStepVm CurrentStep
        {
            get => currentStep;
            private set => this.RaiseAndSetIfChanged(ref currentStep, value);
        }

        public ICommand MoveNextCommand => moveNextCommand;

        public ICommand StartOverCommand { get; }

        public override void OnOpen()
        {
            base.OnOpen();
            // Whatever thread raises the device event, the handler runs on the main thread, where
            // it changes bound properties and shows a dialog.
            currentDeviceSubscription = Observable.FromEventPattern(h => audioDeviceService.CurrentDeviceChanged += h, h => audioDeviceService.CurrentDeviceChanged -= h)
                                                  .ObserveOn(RxApp.MainThreadScheduler)
                                                  .Subscribe(_ => OnCurrentDeviceChanged());
            // Each opening begins at the device selection with a fresh state.
            StartOver();
        }

        public override void OnClose()
        {
            currentDeviceSubscription?.Dispose();
            currentDeviceSubscription = null;
            // Exiting with false lets the step stop its work without writing into the calibration
            // state.
            ExitCurrentStep(false);
            base.OnClose();
        }

        /// <summary>
        /// Leaves the current step for the one it names; leaving the positioning step ends the
        /// calibration, saves it and starts over.
        /// </summary>
        public void MoveNext()
        {
            // MoveNext is public, so it checks the same condition as the command's guard when it
            // is called directly.
            if (currentStep?.CanMoveNext != true)
            {
                return;
            }

            if (currentStep.Step == CalibrationStep.SpeakerPositioning)
            {
                // The positioning step is exited with true first, because only then does it write
                // the speaker angles, distances and levels into calibrationState, which
                // ToConfiguration then reads.
                ExitCurrentStep(true);
                audioSettings.SetAsCurrent(calibrationState.ToConfiguration());
                audioSettings.Save();
                StartOver();
                return;
            }

            // Asked before leaving, since leaving may clear the choice the next step depends on.
            var nextStep = currentStep.GetMoveNextStep();
            ExitCurrentStep(true);
            EnterStep(nextStep);
        }

        /// <summary>
        /// Drops the choices made so far and goes back to the device selection.
        /// </summary>
        public void StartOver()
        {
            // The old step is unhooked before every step is reset, and a new CalibrationState
            // replaces the old one, so no earlier choice carries over.
            ExitCurrentStep(false);
            foreach (var step in steps.Values)
            {
                step.ResetStep();
            }

            calibrationState = new CalibrationState();
            EnterStep(CalibrationStep.DeviceSelect);
        }

        private void EnterStep(CalibrationStep step)
        {
            CurrentStep = steps[step];
            // Subscribing before OnEnter lets CanMoveNext notifications raised inside OnEnter
            // refresh the command; the explicit refresh covers steps that raise none.
            currentStep.PropertyChanged += OnCurrentStepPropertyChanged;
            currentStep.OnEnter(calibrationState);
            moveNextCommand.RaiseCanExecuteChanged();
        }

        private void ExitCurrentStep(bool isMoveNext)
        {
            if (currentStep == null)
            {
                return;
            }

            // Unsubscribing before OnExit keeps a step that is no longer current from refreshing
            // the command; a null CurrentStep turns the guard false until the next EnterStep.
            currentStep.PropertyChanged -= OnCurrentStepPropertyChanged;
            currentStep.OnExit(isMoveNext);
            CurrentStep = null;
        }

        private void OnCurrentStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of the step do not affect the command.
            if (e.PropertyName == nameof(CalibrationStepVm.CanMoveNext))
            {
                moveNextCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The device selection follows the device by itself; past it, the user chooses whether
        /// the calibration goes on or starts over.
        /// </summary>
        private async void OnCurrentDeviceChanged()
        {
            // currentStep is null after OnClose; then there is nothing to interrupt.
            if (currentStep == null || currentStep.Step == CalibrationStep.DeviceSelect)
            {
                return;
            }

            // OK aborts the calibration.
            if (await settingsDialogs.ShowCalibrationWizardInterruptedDialog() == DialogResult.OK)
            {
                // Any other dialog result keeps the current step and the state as they were.
                StartOver();
            }
        }
    }
}
