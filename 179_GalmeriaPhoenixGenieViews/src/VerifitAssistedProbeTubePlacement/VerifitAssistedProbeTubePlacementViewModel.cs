/*
 * View model for the assisted probe tube placement dialog. It adds a Close command and per-ear
 * play and stop noise commands to its base class, and it delays closing while noise can still be
 * stopped. ExecuteClose sets isWaitingForClose and returns without closing if a stop-noise command
 * is available on either side. A later StopProbeGuideMeasurementStatusChangedEvent then either
 * opens the communicating entertainment, while an operation is still finishing, or closes the
 * dialog. A single ShouldManuallyCloseEntertainment instance is passed to the entertainment
 * command. Its ShouldClose flag is false while waiting and true whenever this class sets
 * DialogResult.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitAssistedProbeTubePlacement;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Verifit;
using System;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    [Export(new[] { typeof(VerifitAssistedProbeTubePlacementViewModel) })]
    public class VerifitAssistedProbeTubePlacementViewModel : VerifitAssistedProbeTubePlacementViewModelBase
    {
        // Set by the first close request and never cleared in this class, so after any close
        // request every later status event can end the dialog.
        private bool isWaitingForClose;
        private readonly Lazy<IVerifitSupport> verifitSupport;
        // Created once per view model from the factory, so the instance handed to the
        // entertainment command is the same one later updated to ShouldClose true.
        private readonly ShouldManuallyCloseEntertainment shouldCloseEntertainment;

        [ImportingConstructor]
        public VerifitAssistedProbeTubePlacementViewModel(IViewModelSupport viewModelSupport,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IProbeTubePlacementManager> probeGuide,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IVerifitSupport> verifitSupport,
            ShouldManuallyCloseEntertainment.Factory shouldCloseEntertainmentFactory) :
            base(viewModelSupport, connectedSidesInfo, probeGuide, selectionSupport)
        {
            this.verifitSupport = verifitSupport;
            shouldCloseEntertainment = shouldCloseEntertainmentFactory();
        }

        // The status event is handled only while a close is pending, as checked in
        // OnStopProbeGuideMeasurementStatusChanged.
        protected override void SubscribeToEvents()
        {
            SubscribeToEvent<StopProbeGuideMeasurementStatusChangedEvent>(OnStopProbeGuideMeasurementStatusChanged);
            base.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<StopProbeGuideMeasurementStatusChangedEvent>(OnStopProbeGuideMeasurementStatusChanged);
            base.UnsubscribeFromEvents();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Always executable, and it passes false so the base close does not skip closing the
            // probe guide.
            Commands.Add(new UICommand(() => ExecuteClose(false), () => true)
            {
                Id = Constants.CommandCreateUiCommands.Close,
                LabelKey = R.String.Common.Command.Close.Label,
                IsPreferred = IsFeatureEnabled(FeatureName.RemoteSupport),
            });

            // The play and stop commands for one side share the IsEnabled check and differ only in
            // their availability delegate.
            PlayNoiseLeftEarCommand = new UICommand(() => ExecutePlayNoiseOnSide(StrictSide.Left), () => IsEnabled(StrictSide.Left), () => IsAvailablePlayNoise(StrictSide.Left))
            {
                Id = VerifitAssistedProbeTubePlacementConstants.PlayNoiseLeft,
                GraphicKey = R.Graphic.Common.Play,
                LabelKey = VerifitAssistedProbeTubePlacementConstants.PlayNoiseLabelKey,
            };

            // Both stop commands call the same ExecuteStopNoise with no side argument, so the side
            // only affects enablement and availability.
            StopNoiseLeftEarCommand = new UICommand(ExecuteStopNoise, () => IsEnabled(StrictSide.Left), () => IsAvailableStopNoise(StrictSide.Left))
            {
                Id = VerifitAssistedProbeTubePlacementConstants.StopNoiseLeft,
                GraphicKey = R.Graphic.Common.Stop,
                LabelKey = VerifitAssistedProbeTubePlacementConstants.PlayNoiseLabelKey
            };

            // Each side uses one label key for both its play and stop commands, PlayNoiseLabelKey
            // on the left and PlayNoiseRightLabelKey on the right.
            PlayNoiseRightEarCommand = new UICommand(() => ExecutePlayNoiseOnSide(StrictSide.Right), () => IsEnabled(StrictSide.Right), () => IsAvailablePlayNoise(StrictSide.Right))
            {
                Id = VerifitAssistedProbeTubePlacementConstants.PlayNoiseRight,
                GraphicKey = R.Graphic.Common.Play,
                LabelKey = VerifitAssistedProbeTubePlacementConstants.PlayNoiseRightLabelKey
            };

            StopNoiseRightEarCommand = new UICommand(ExecuteStopNoise, () => IsEnabled(StrictSide.Right), () => IsAvailableStopNoise(StrictSide.Right))
            {
                Id = VerifitAssistedProbeTubePlacementConstants.StopNoiseRight,
                GraphicKey = R.Graphic.Common.Stop,
                LabelKey = VerifitAssistedProbeTubePlacementConstants.PlayNoiseRightLabelKey
            };
        }

        protected override bool IsInSimulationMode()
        {
            return verifitSupport.Value.IsInSimulationMode();
        }

        // The base close always runs first. For example, if noise on the right can still be
        // stopped, the method returns with the dialog open and the status event finishes the
        // close.
        protected override void ExecuteClose(bool skipProbeGuideClosing)
        {
            base.ExecuteClose(skipProbeGuideClosing);

            // Set before the availability check so that an event arriving after the early return
            // still completes the close.
            isWaitingForClose = true;
            if (IsAvailableStopNoise(StrictSide.Right) || IsAvailableStopNoise(StrictSide.Left))
            {
                return;
            }
            // The entertainment flag is set before DialogResult so it already reads true when the
            // dialog closes.
            shouldCloseEntertainment.ShouldClose = true;
            DialogResult = true;
        }

        private void OnStopProbeGuideMeasurementStatusChanged(StopProbeGuideMeasurementStatusChangedEvent e)
        {
            if (!isWaitingForClose)
            {
                return;
            }

            // While an operation is still finishing, the dialog stays open and the entertainment
            // is shown with ShouldClose false. A later event with WaitingForOperationFinish false
            // closes the dialog.
            if (e.WaitingForOperationFinish)
            {
                shouldCloseEntertainment.ShouldClose = false;
                ExecuteCommand(VerifitCommandConstants.OpenVerifitCommunicatingEntertainment, shouldCloseEntertainment);
            }
            else
            {
                // Same closing order as in ExecuteClose: the entertainment flag first, then
                // DialogResult.
                shouldCloseEntertainment.ShouldClose = true;
                DialogResult = true;
            }
        }
    }
}
