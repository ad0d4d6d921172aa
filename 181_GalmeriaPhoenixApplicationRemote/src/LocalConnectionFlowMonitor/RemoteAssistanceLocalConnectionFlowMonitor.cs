/*
 * Decides whether remote assistance must be blocked because instruments are connected over a
 * medium other than remote assistance. It publishes a RemoteAssistanceBlockedChangedEvent each
 * time that decision flips. Initialize subscribes three handlers on the main thread: connection
 * status changes, application of detected instruments, and communication errors. Each handler only
 * writes IsRemoteAssistanceBlocked, whose setter drops writes that repeat the current value, so
 * subscribers see only real transitions. The medium check reads the provider's last communication
 * device afresh on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.LocalConnectionFlowMonitor
{
    /// <summary>
    /// Carries the flag value that was just stored, so subscribers need not query the monitor.
    /// </summary>
    public class RemoteAssistanceBlockedChangedEvent : PhoenixEvent<RemoteAssistanceBlockedChangedEvent>
    {
        public bool IsRemoteAssistanceBlocked { get; set; }
    }

    [Export(new Type[] { typeof(IRemoteAssistanceLocalConnectionFlowMonitor), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class RemoteAssistanceLocalConnectionFlowMonitor : Module, IRemoteAssistanceLocalConnectionFlowMonitor
    {
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;

        private bool isRemoteAssistanceBlocked;

        public bool IsRemoteAssistanceBlocked
        {
            get => this.isRemoteAssistanceBlocked;
            set
            {
                // Repeated writes publish nothing; two connection events that both compute true
                // yield a single event.
                if (this.isRemoteAssistanceBlocked == value)
                {
                    return;
                }

                this.isRemoteAssistanceBlocked = value;

                this.eventAggregator.Value.Publish(new RemoteAssistanceBlockedChangedEvent() { IsRemoteAssistanceBlocked = this.isRemoteAssistanceBlocked });
            }
        }

        [ImportingConstructor]
        public RemoteAssistanceLocalConnectionFlowMonitor(Lazy<IEventAggregator> eventAggregator, Lazy<ISelectionSupport> selectionSupport, Lazy<ICommunicationDevicesProvider> communicationDevicesProvider, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.eventAggregator = eventAggregator;
            this.selectionSupport = selectionSupport;
            this.communicationDevicesProvider = communicationDevicesProvider;
        }

        public override void Initialize()
        {
            this.SubscribeToEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged, EventThread.MainThread);
            this.SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(this.OnApplyingDetectedInstruments, EventThread.MainThread);
            this.SubscribeToEvent<CommunicationErrorEvent>(this.OnCommunicationError, EventThread.MainThread);
        }

        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            HideRemoteAssistanceWhenRequired(ConnectInfoHelper.GetSidesHavingConnection(e.ConnectionInfo, this.selectionSupport.Value));

            void HideRemoteAssistanceWhenRequired(IEnumerable<StrictSide> sidesHavingConnection)
            {
                // Blocks only when at least one side has a connection and the medium is not remote
                // assistance; with no connected side the flag is cleared whatever the medium.
                if (sidesHavingConnection.Any() && IsMediumOtherThanRemoteAssistance)
                {
                    this.IsRemoteAssistanceBlocked = true;
                }
                else
                {
                    this.IsRemoteAssistanceBlocked = false;
                }
            }
        }

        private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
        {
            // The `is true` test turns a null DetectedInstruments (null from `?.`) into false, so
            // a null list or no strict sides leaves the flag unchanged.
            if (e.DetectedInstruments?.StrictSides().Any() is true)
            {
                this.IsRemoteAssistanceBlocked = IsMediumOtherThanRemoteAssistance;
            }
        }

        private void OnCommunicationError(CommunicationErrorEvent e)
        {
            // Any communication error clears the block, regardless of medium.
            this.IsRemoteAssistanceBlocked = false;
        }

        private bool IsMediumOtherThanRemoteAssistance
        {
            get
            {
                var lastCommunicationDevice = this.communicationDevicesProvider.Value.LastCommunicationDevice;
                // No known device counts as another medium, so a connection with no recorded
                // device still blocks.
                if (lastCommunicationDevice is null)
                {
                    return true;
                }

                return lastCommunicationDevice.Medium != BusinessLogic.CommunicationMedium.RemoteAssistance;
            }
        }
    }
}
