/*
 * Builds a per-side connection state for the hearing instruments as remote assistance sees them.
 * For each StrictSide value, it combines whether the selection has an instrument on that side,
 * whether that side is connected, and whether the phone connection status is CommunicationOn. It
 * is exported as non-singleton, so each import gets its own instance, and every call recomputes
 * the states from the current values.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.HearingInstruments
{
    [Export(typeof(IRemoteAssistanceHearingInstrumentStateProvider), IsSingleton = false)]
    public class RemoteAssistanceHearingInstrumentStateProvider : IRemoteAssistanceHearingInstrumentStateProvider
    {
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
        private readonly Lazy<IRemoteAssistanceCloudConnectionStatus> remoteAssistanceCloudConnectionStatus;

        [ImportingConstructor]
        public RemoteAssistanceHearingInstrumentStateProvider(
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IRemoteAssistanceCloudConnectionStatus> remoteAssistanceCloudConnectionStatus)
        {
            this.selectionSupport = selectionSupport;
            this.knowConnectedSides = knowConnectedSides;
            this.remoteAssistanceCloudConnectionStatus = remoteAssistanceCloudConnectionStatus;
        }

        /// <summary>
        /// Every StrictSide value gets a status, so the result has no unassigned side. For example,
        /// a left instrument that is connected while the phone status is not CommunicationOn gives
        /// Inaccessible, and a side with no selected instrument gives None.
        /// </summary>
        public Sideable<RemoteAssistanceHiConnectionStatus> GetActualHiStatuses()
        {
            Sideable<RemoteAssistanceHiConnectionStatus> hiStates = new Sideable<RemoteAssistanceHiConnectionStatus>();

            foreach (var strictSide in (StrictSide[])Enum.GetValues(typeof(StrictSide)))
            {
                if (selectionSupport.Value.HasInstrument(strictSide))
                {
                    if (knowConnectedSides.IsConnected(strictSide))
                    {
                        // A connected instrument is Accessible only while the phone reports
                        // CommunicationOn.
                        var status = remoteAssistanceCloudConnectionStatus.Value.PhoneConnectionStatus == PhoneConnectionStatus.CommunicationOn
                            ? RemoteAssistanceHiConnectionStatus.Accessible
                            : RemoteAssistanceHiConnectionStatus.Inaccessible;

                        hiStates.Assign(strictSide, status);
                    }
                    else
                    {
                        // An instrument that is selected but not connected is Inaccessible,
                        // whatever the phone status is.
                        hiStates.Assign(strictSide, RemoteAssistanceHiConnectionStatus.Inaccessible);
                    }
                }
                else
                {
                    hiStates.Assign(strictSide, RemoteAssistanceHiConnectionStatus.None);
                }
            }

            return hiStates;
        }
    }
}
