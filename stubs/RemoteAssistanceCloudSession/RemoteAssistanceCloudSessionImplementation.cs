// Stand-in for the remote-assistance cloud session service (the cloud hub cannot be had here): an in-process hub between the sessions of one process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALMERIA.RemoteAssistance.Common;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.RemoteAssistance.CloudSession
{
    /// <summary>
    /// Each instance is one participant's connection. Participants that connect to the same
    /// remote-assistance id meet in one session; once the professional (HCP) and the app (HAL) are
    /// both in, the highest BL and HAL versions both support are negotiated and reported to both,
    /// or a version mismatch when their ranges do not overlap, each side in its own terms: the
    /// fitting software (HCP) is told VersionNegotiatedFromBothSides (KeepVersion when there is no
    /// common version), the app (HAL) NegotiationSuccessful (VersionMismatch). The session's video
    /// call data is handed out per remote-assistance id.
    /// </summary>
    public sealed class RemoteAssistanceCloudSessionImplementation : IRemoteAssistanceCloudSession, IRemoteAssistanceCloudConfiguration
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<Participant, Member>> Sessions = new();
        private static readonly ConcurrentDictionary<string, VideoCallData> VideoCalls = new();

        private static readonly TimeSpan NegotiationDelay = TimeSpan.FromMilliseconds(200);

        private readonly ConcurrentDictionary<string, Participant> _joined = new();

        public Task<RemoteAssistanceConnectInfo> ConnectAsync(string remoteAssistanceId, Participant participant, IRemoteAssistanceCloudSessionCallbacks callbacks, SupportedVersionsAndChannels supportedVersionsAndChannels, string installationId, string userName = null, string userPassword = null)
        {
            if (string.IsNullOrEmpty(remoteAssistanceId))
            {
                return Task.FromResult(new RemoteAssistanceConnectInfo(null, remoteAssistanceId, userName, RemoteAssistanceConnectError.AccessTokenMissing, "No remote-assistance id"));
            }

            var members = Sessions.GetOrAdd(remoteAssistanceId, _ => new ConcurrentDictionary<Participant, Member>());
            members[participant] = new Member(callbacks, supportedVersionsAndChannels);
            _joined[remoteAssistanceId] = participant;

            var info = new RemoteAssistanceConnectInfo(null, remoteAssistanceId, userName, RemoteAssistanceConnectError.None, null);
            callbacks?.ConnectCompleted(remoteAssistanceId, info);
            callbacks?.ConnectionStateChanged(remoteAssistanceId, new RemoteAssistanceConnectionInfo(RemoteAssistanceConnectionStatus.Connected));

            if (members.TryGetValue(Participant.HCP, out var hcp) && members.TryGetValue(Participant.HAL, out var hal))
            {
                // As the hub, the negotiated versions arrive as a message of their own once the connect has completed.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(NegotiationDelay);
                    hcp.Callbacks?.NegotiatedVersionChanged(remoteAssistanceId, Negotiate(hcp.Versions, hal.Versions, Participant.HCP));
                    hal.Callbacks?.NegotiatedVersionChanged(remoteAssistanceId, Negotiate(hcp.Versions, hal.Versions, Participant.HAL));
                });
            }

            return Task.FromResult(info);
        }

        public Task DisconnectAsync(string remoteAssistanceId)
        {
            if (_joined.TryRemove(remoteAssistanceId, out var participant) && Sessions.TryGetValue(remoteAssistanceId, out var members))
            {
                members.TryRemove(participant, out _);
                var status = participant == Participant.HCP ? RemoteAssistanceConnectionStatus.HCPDisconnected : RemoteAssistanceConnectionStatus.ConnectionClosed;
                foreach (var other in members.Values)
                {
                    other.Callbacks?.ConnectionStateChanged(remoteAssistanceId, new RemoteAssistanceConnectionInfo(status));
                }
            }

            return Task.CompletedTask;
        }

        public Task<VideoCallData> GetVideoCallDataAsync(string remoteAssistanceId)
        {
            var call = VideoCalls.GetOrAdd(remoteAssistanceId ?? string.Empty, id => new VideoCallData
            {
                SessionId = "session-" + Guid.NewGuid().ToString("N"),
                ApiKey = "loopback",
            });

            // Each participant joins the same video session with its own token.
            return Task.FromResult(new VideoCallData { SessionId = call.SessionId, ApiKey = call.ApiKey, ConnectionToken = Guid.NewGuid().ToString("N") });
        }

        /// <summary>The negotiation's outcome as told to one participant.</summary>
        private static RemoteAssistanceNegotiatedVersion Negotiate(SupportedVersionsAndChannels hcp, SupportedVersionsAndChannels hal, Participant to)
        {
            var bl = Highest(hcp?.BlInterfaceVersions ?? default, hal?.BlInterfaceVersions ?? default);
            var halVersion = Highest(hcp?.HalInterfaceVersions ?? default, hal?.HalInterfaceVersions ?? default);
            var supported = new SupportedVersions
            {
                HcpBlVersions = Bounds(hcp?.BlInterfaceVersions ?? default),
                HcpHalVersions = Bounds(hcp?.HalInterfaceVersions ?? default),
                EndUserBlVersions = Bounds(hal?.BlInterfaceVersions ?? default),
                EndUserHalVersions = Bounds(hal?.HalInterfaceVersions ?? default),
                HcpHasGreaterVersions = Compare(hcp?.BlInterfaceVersions ?? default, hal?.BlInterfaceVersions ?? default) > 0,
            };

            if (bl == null || halVersion == null)
            {
                return new RemoteAssistanceNegotiatedVersion
                {
                    Action = to == Participant.HCP ? VersionNegotiationAction.KeepVersion : VersionNegotiationAction.VersionMismatch,
                    SupportedVersions = supported,
                };
            }

            return new RemoteAssistanceNegotiatedVersion
            {
                Action = to == Participant.HCP ? VersionNegotiationAction.VersionNegotiatedFromBothSides : VersionNegotiationAction.NegotiationSuccessful,
                BLVersion = bl,
                HALVersion = halVersion,
                HearingInstrumentBrands = hal?.HearingInstruments ?? new List<string>(),
                SupportedVersions = supported,
            };
        }

        /// <summary>The highest version in both ranges; null when they do not overlap.</summary>
        private static Version Highest(Range<Version> first, Range<Version> second)
        {
            if (first.IsEmpty || second.IsEmpty)
            {
                return null;
            }

            var from = first.From.CompareTo(second.From) >= 0 ? first.From : second.From;
            var to = first.To.CompareTo(second.To) <= 0 ? first.To : second.To;
            return from.CompareTo(to) <= 0 ? to : null;
        }

        private static int Compare(Range<Version> first, Range<Version> second) =>
            first.IsEmpty || second.IsEmpty ? 0 : first.To.CompareTo(second.To);

        private static List<Version> Bounds(Range<Version> range) =>
            range.IsEmpty ? new List<Version>() : new[] { range.From, range.To }.Distinct().ToList();

        private sealed class Member
        {
            public Member(IRemoteAssistanceCloudSessionCallbacks callbacks, SupportedVersionsAndChannels versions)
            {
                Callbacks = callbacks;
                Versions = versions;
            }

            public IRemoteAssistanceCloudSessionCallbacks Callbacks { get; }

            public SupportedVersionsAndChannels Versions { get; }
        }
    }
}
