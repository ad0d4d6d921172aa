/*
 * Base view model for the probe tube placement screen. It tracks, per side, whether an instrument
 * is connected, selected, and playing noise. Initialize reads connected and selected sides from
 * their services and registers the IsProbeGuideMeasuring condition. Play and stop requests go to
 * the probe tube placement manager one at a time, guarded by isWaitingForProbeGuideReply. That
 * guard is released when a measurement status event or a device error arrives. A change of
 * connected sides or selection closes the probe guide, while a device disconnect or connection
 * loss only runs ExecuteClose without contacting the device. Subclasses create the play and stop
 * commands, decide simulation mode, and can extend ExecuteClose.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitAssistedProbeTubePlacement
{
    public abstract class VerifitAssistedProbeTubePlacementViewModelBase : PhoenixViewModelBase
    {
        /// <summary>
        /// True from the moment a start or stop request is sent until the status-changed or
        /// device-error handler clears it. While it is true, further play and stop calls are
        /// dropped.
        /// </summary>
        private bool isWaitingForProbeGuideReply;

        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IProbeTubePlacementManager> probeGuide;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// Read only in Initialize. A later connected-sides change closes the guide instead of
        /// updating this.
        /// </summary>
        private readonly Sideable<bool> isInstrumentConnected = new Sideable<bool>();
        /// <summary>
        /// Mirrors IsMeasuring from the latest status event. Play and stop calls never set it
        /// directly.
        /// </summary>
        private readonly Sideable<bool> isPlayingNoiseOnSide = new Sideable<bool>();

        /// <summary>
        /// Filled once from selection support in Initialize.
        /// </summary>
        public ObservableSideable<bool> IsInstrumentSelected { get; } = new ObservableSideable<bool>();
        public ObservableSideable<bool> IsSideEnabled { get; } = new ObservableSideable<bool>();

        public VerifitAssistedProbeTubePlacementViewModelBase(
            IViewModelSupport viewModelSupport, 
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IProbeTubePlacementManager> probeGuide,
            Lazy<ISelectionSupport> selectionSupport) 
            : base(viewModelSupport)
        {
            this.probeGuide = probeGuide;
            this.connectedSidesInfo = connectedSidesInfo;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Assigned by subclasses. RefreshCommands casts all four play and stop commands to
        /// IUIDataItem and calls Refresh, so each must be set before the first status event or that
        /// call throws NullReferenceException.
        /// </summary>
        public IUICommand PlayNoiseLeftEarCommand { get; protected set; }
        public IUICommand PlayNoiseRightEarCommand { get; protected set; }

        public IUICommand StopNoiseLeftEarCommand { get; protected set; }
        public IUICommand StopNoiseRightEarCommand { get; protected set; }
        public IUICommand OpenVerifitUserGuideCommand { get; protected set; }
        public IUICommand CloseCommand { get; protected set; }

        public override void Initialize()
        {
            base.Initialize();
            UpdateConnectedSides();
            UpdateSelectedSides();
            // True while either side is measuring, as last reported by the status event.
            RegisterCondition("IsProbeGuideMeasuring", o => isPlayingNoiseOnSide.Left || isPlayingNoiseOnSide.Right);
        }

        protected override void SubscribeToEvents()
        {
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);

            SubscribeToEvent<DeviceDisconnectedEvent>(OnDeviceDisconnected);

            SubscribeToEvent<DeviceConnectionLostEvent>(OnDeviceConnectionLost);

            SubscribeToEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccurred);

            SubscribeToEvent<ProbeGuideMeasurementStatusChangedEvent>(OnProbeGuideMeasurementStatusChanged);

            base.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
           
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);

            UnsubscribeFromEvent<DeviceDisconnectedEvent>(OnDeviceDisconnected);

            UnsubscribeFromEvent<DeviceConnectionLostEvent>(OnDeviceConnectionLost);

            UnsubscribeFromEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccurred);

            UnsubscribeFromEvent<ProbeGuideMeasurementStatusChangedEvent>(OnProbeGuideMeasurementStatusChanged);

            base.UnsubscribeFromEvents();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // With PmsRelatedContent on, the link command is added to Commands and passes the
            // localized link string to the shared OpenWebsite command. Otherwise it wraps
            // OpenWebsite directly with Id OpenUserGuide and is not added to Commands.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.PmsRelatedContent))
            {
                OpenVerifitUserGuideCommand = new UICommand(execute: () => ((ICommand)GetCommand("OpenWebsite")).Execute(GetLocalizedString("String.VerifitAssistedProbeTubePlacement.Website.Link")))
                {
                    Id = "Link",
                    LabelKey = "String.VerifitAssistedProbeTubePlacement.Link.Label"
                };
                Commands.Add(OpenVerifitUserGuideCommand);
            }
            else
            {
                OpenVerifitUserGuideCommand = new UICommand(GetCommand("OpenWebsite"))
                {
                    Id = "OpenUserGuide",
                    LabelKey = "String.VerifitAssistedProbeTubePlacement.Link.Label"
                };
            }
        }

        protected bool IsAvailablePlayNoise(StrictSide side)
        {
            // Example: left not playing and a left instrument selected gives play available and
            // stop unavailable on the left. Once the status event reports left measuring, the two
            // results swap.
            return !isPlayingNoiseOnSide.Value(side) && IsInstrumentSelected[side];
        }

        protected bool IsAvailableStopNoise(StrictSide side)
        {
            return isPlayingNoiseOnSide.Value(side) && IsInstrumentSelected[side];
        }

        protected void ExecutePlayNoiseOnSide(StrictSide side)
        {
            if (!isWaitingForProbeGuideReply)
            {
                isWaitingForProbeGuideReply = true;
                // The guard is cleared only by the status-changed or device-error handlers, not
                // when this call returns.
                probeGuide.Value.StartProbeGuideMeasurement(ActiveFittingSessionId, side);
            }
        }

        protected void ExecuteStopNoise()
        {
            if (!isWaitingForProbeGuideReply)
            {
                isWaitingForProbeGuideReply = true;
                // Takes no side, so it stops whatever measurement this session is running.
                probeGuide.Value.StopProbeGuideMeasurement(ActiveFittingSessionId);
            }
        }

        protected bool IsEnabled(StrictSide side)
        {
            // A side is enabled only when it is connected, the side given by side.Flip() is not
            // playing, and not in simulation. The result is stored in IsSideEnabled for binding
            // and also returned.
            IsSideEnabled[side] =
                isInstrumentConnected.Value(side) && !isPlayingNoiseOnSide.Value(side.Flip()) && !IsInSimulationMode();
            return IsSideEnabled[side];
        }

        protected abstract bool IsInSimulationMode();

        protected virtual void ExecuteClose(bool skipProbeGuideClosing)
        {
            if (!skipProbeGuideClosing)
            {
                if (isPlayingNoiseOnSide.Left || isPlayingNoiseOnSide.Right)
                {
                    // If a reply is still pending, this sends nothing, but the close request below
                    // still goes out.
                    ExecuteStopNoise();
                }

                // Skipped when the device is already gone, because the disconnect and
                // connection-lost handlers pass true.
                probeGuide.Value.CloseProbeGuide(ActiveFittingSessionId);
            }
        }

        private bool IsSideConnected(StrictSide side)
        {
            // A side counts as connected if it appears anywhere in ConnectedSides.
            return connectedSidesInfo.Value.ConnectedSides.Any(x => x == side);
        }

        private void UpdateConnectedSides()
        {
            isInstrumentConnected.Right = IsSideConnected(StrictSide.Right);
            isInstrumentConnected.Left = IsSideConnected(StrictSide.Left);
        }

        private void UpdateSelectedSides()
        {
            IsInstrumentSelected.Right = selectionSupport.Value.HasRightInstrument;
            IsInstrumentSelected.Left = selectionSupport.Value.HasLeftInstrument;
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Any connected-sides change closes the guide, with no fitting session filter.
            ExecuteClose(false);
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                ExecuteClose(false);
            }
        }

        private void OnDeviceDisconnected(DeviceDisconnectedEvent e)
        {
            if (ActiveFittingSessionId == e.FittingSessionId)
            {
                // The device is gone, so no stop or close request is sent. Only overrides of
                // ExecuteClose act here.
                ExecuteClose(skipProbeGuideClosing: true);
            }
        }

        private void OnDeviceConnectionLost(DeviceConnectionLostEvent e)
        {
            if (ActiveFittingSessionId == e.FittingSessionId)
            {
                ExecuteClose(skipProbeGuideClosing: true);
            }
        }

        private void OnProbeGuideMeasurementStatusChanged(ProbeGuideMeasurementStatusChangedEvent e)
        {
            // Both sides are copied before RefreshCommands, so command availability is
            // re-evaluated against the new state. Only after that is the waiting guard released.
            isPlayingNoiseOnSide.Left = e.IsMeasuring.Left;
            isPlayingNoiseOnSide.Right = e.IsMeasuring.Right;

            RefreshCommands();
            isWaitingForProbeGuideReply = false;
        }

        private void OnDeviceErrorOccurred(DeviceErrorOccurredEvent obj)
        {
            // An error only releases the guard. The playing state stays as the last status event
            // left it.
            isWaitingForProbeGuideReply = false;
        }
        
        private void RefreshCommands()
        {
            ((IUIDataItem)PlayNoiseLeftEarCommand).Refresh();
            ((IUIDataItem)PlayNoiseRightEarCommand).Refresh();
            ((IUIDataItem)StopNoiseLeftEarCommand).Refresh();
            ((IUIDataItem)StopNoiseRightEarCommand).Refresh();
        }
    }
}
