/*
 * Turns a MediumConnectionSession's per-side state into data for callers: battery status per
 * selected instrument, connection info per side, and simple queries about ports and the kind of
 * medium. GetConnectInfo is the longest path. It picks the sides, maps each side's connection
 * state into a ConnectInfo through the internal converters, and copies a medium-disconnected error
 * from one disconnected side to the other. Once no side is still connecting, a failed or
 * disallowed persistence on one side marks the other side's NotPersisted status as disallowed. The
 * converters cast enum values by their underlying numbers, so the paired enums must keep matching
 * values.
 */
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public static class MediumConnectionSessionExtensions
    {
        /// <summary>
        /// Iterates the sides of the instrument selection, not of the session, and tolerates a null
        /// session or missing per-side battery data by using 0 and false; with no lifespan data
        /// both values are 0, and 0 &gt;= 0 yields Good.
        /// </summary>
        public static Sideable<BatteryStatus> GetBatteryStatus(this MediumConnectionSession mediumConnectionSession, Sideable<InstrumentSelectionData> instruments, Lazy<IQueryConstantsModel> queryConstantsModel)
        {
            var batteryInfo = new Sideable<BatteryStatus>();
            foreach (var side in instruments.StrictSides())
            {
                var batteryLevel = mediumConnectionSession?.BatteryLevel?.Value(side) ?? 0;
                var batteryLifespan = mediumConnectionSession?.BatteryLifespan?.Value(side)?.Lifespan ?? 0;
                var batteryLifespanThreshold = mediumConnectionSession?.BatteryLifespan?.Value(side)?.LifespanThreshold ?? 0;

                var batteryCondition = (batteryLifespan >= batteryLifespanThreshold) ? BatteryCondition.Good : BatteryCondition.Replace;

                var isCharging = mediumConnectionSession?.BatteryChargingState?.Value(side)?.IsCharging == true;
                // Fully charged is reported only while charging, so an instrument flagged fully
                // charged but not charging gives false.
                var isFullyCharged = isCharging && mediumConnectionSession?.BatteryChargingState?.Value(side)?.IsFullyCharged == true;

                // Stays null unless the side has lifespan data and the fitting threshold constant
                // is found for the instrument's configuration; e.g. level 20 against threshold 30
                // gives true. The lazy constants model is resolved only on that path.
                bool? isBatteryLevelTooLowForFitting = null;
                var isLifespanNotNull = mediumConnectionSession?.BatteryLifespan?.Value(side) != null;
                if (isLifespanNotNull)
                {
                    if (queryConstantsModel.Value.TryGetConstant<int>("HWIP.BatteryLevelFittingThreshold", (instruments.Value(side).InstrumentKey).ToHearingDeviceConfiguration(), out var fittingThreshold))
                    {
                        isBatteryLevelTooLowForFitting = batteryLevel < fittingThreshold;
                    }
                }

                var batteryStatus = new BatteryStatus
                {
                    Level = batteryLevel,
                    Lifespan = batteryLifespan,
                    LifespanThreshold = batteryLifespanThreshold,
                    Condition = batteryCondition,
                    IsBatteryLevelTooLowForFitting = isBatteryLevelTooLowForFitting,
                    IsCharging = isCharging,
                    IsFullyCharged = isFullyCharged
                };
                batteryInfo.Assign(side, batteryStatus);
            }
            return batteryInfo;
        }

        /// <summary>
        /// Assigns a port to a certain side.
        /// </summary>
        /// <param name="port">The port to assign. null or string.Empty marks the port as unassigned.</param>
        public static void AssignPortToSide(this MediumConnectionSession mediumConnection, string port, StrictSide proposedSide)
        {
            // A non-empty port creates a connection state for the side when none exists, with an
            // empty conflict list, and then sets its port; the other fields of an existing state
            // are kept.
            if (!string.IsNullOrEmpty(port))
            {
                if (!mediumConnection.ConnectionState.HasSide(proposedSide))
                {
                    mediumConnection.ConnectionState.Assign(proposedSide, new InstrumentConnectionState
                    {
                        ConnectConflicts = Array.Empty<ConnectConflictType>()
                    });
                }

                mediumConnection.ConnectionState.Value(proposedSide).CommunicationPort = port;
            }
            else
            {
                // Clearing stores null for the side instead of just blanking the port, so the
                // side's whole connection state is replaced.
                mediumConnection.ConnectionState.Assign(proposedSide, null);
            }
        }

        /// <summary>
        /// Extract the ConnectInfo needed for ConnectSessionUpdateMessage from a MediumConnectionSession
        /// </summary>
        /// <param name="mediumConnectionSession">The session to extract ConnectInfo from, more info available in the returned object</param>
        /// <param name="sides">Strict sides chosen to extract ConnectInfo for, if null both instruments will be extracted</param>
        /// <param name="errorInfo">What error should be returned in the event of connecting failure.</param>
        public static Sideable<ConnectInfo> GetConnectInfo(this MediumConnectionSession mediumConnectionSession, IEnumerable<StrictSide> sides = null, Sideable<CommunicationErrorInfo> errorInfo = null)
        {
            var connectInfo = new Sideable<ConnectInfo>();
            var connectionState = mediumConnectionSession.ConnectionState;

            // A medium-disconnected error on any side widens the selection to every side in the
            // session's connection state, whatever sides were requested.
            if (sides == null || (errorInfo != null && errorInfo.Any(s => Utils.IsMediumDisconnected(s.ErrorCode))))
            {
                sides = connectionState.StrictSides();
            }

            foreach (var side in sides)
            {
                var mediumConnectionSide = connectionState.Value(side);
                var sideConnectInfo = new ConnectInfo
                {
                    ConnectionStatus = ToSharedLogicInstrumentConnectionStatus(mediumConnectionSide.ConnectionStatus),
                    PersistenceStatus = ToSharedLogicInstrumentPersistenceStatus(mediumConnectionSide.PersistenceStatus),
                    Conflicts = ToSharedLogicConnectConflictType(mediumConnectionSide.ConnectConflicts),
                    CommunicationChannel = mediumConnectionSide.CommunicationPort,
                    FlushStatus = ConvertFlushStatus(mediumConnectionSide.FlushStatus),
                    ErrorInfo = errorInfo?.Value(side)
                };

                connectInfo.Assign(side, sideConnectInfo);
            }

            // Copies the error of a disconnected partner side whose error is a medium disconnect
            // onto this disconnected side, overwriting any error it had. For example, left
            // disconnected with a medium-disconnect error and right disconnected with no error
            // leaves right with a copy of left's code and additional info. A new object is built,
            // so the two sides do not share one error instance.
            foreach (var side in connectInfo.StrictSides())
            {
                var flippedSide = side.Flip();
                if (connectInfo.Value(side).ConnectionStatus == InstrumentConnectionStatus.InstrumentDisconnected &&
                    connectInfo.HasSide(flippedSide) &&
                    connectInfo.Value(flippedSide) != null &&
                    connectInfo.Value(flippedSide).ConnectionStatus == InstrumentConnectionStatus.InstrumentDisconnected &&
                    connectInfo.Value(flippedSide).ErrorInfo != null &&
                    Utils.IsMediumDisconnected(connectInfo.Value(flippedSide).ErrorInfo.ErrorCode))
                {
                    connectInfo.Value(side).ErrorInfo = new CommunicationErrorInfo
                    {
                        ErrorCode = connectInfo.Value(flippedSide).ErrorInfo.ErrorCode,
                        AdditionalInfo = connectInfo.Value(flippedSide).ErrorInfo.AdditionalInfo
                    };
                }
            }

            // Requirement.042.035, Requirement.119.01, US8257
            if (connectionState != null && connectionState.HasBoth())
            {
                // False as soon as any side has another status, such as connecting or disconnected
                // without conflicts; a null conflict list counts as no conflicts.
                bool isNotConnecting = connectionState.AsEnumerable().All(sideConnectionState =>
                    sideConnectionState.ConnectionStatus == BusinessLogic.InstrumentConnectionStatus.InstrumentConnected ||
                    (sideConnectionState.ConnectionStatus == BusinessLogic.InstrumentConnectionStatus.InstrumentDisconnected &&
                    sideConnectionState.ConnectConflicts?.Any() == true));

                if (isNotConnecting && connectInfo.HasBoth())
                {
                    // connectInfo.Left and Right are read here; they are merged only when both
                    // sides were extracted.
                    InstrumentPersistenceStatus leftOverallStatus = GetOverallStatus(connectInfo.Left.PersistenceStatus, connectInfo.Right.PersistenceStatus);
                    // Both merged values are computed from the unmodified statuses before either
                    // is written; writing Left first would let the right side's computation see
                    // the changed value. E.g. left NotPersisted and right PersistenceFailed gives
                    // left PersistenceDisallowed, while right stays PersistenceFailed.
                    InstrumentPersistenceStatus rightOverallStatus = GetOverallStatus(connectInfo.Right.PersistenceStatus, connectInfo.Left.PersistenceStatus);

                    connectInfo.Left.PersistenceStatus = leftOverallStatus;
                    connectInfo.Right.PersistenceStatus = rightOverallStatus;
                }
            }

            #region Local functions
            // Any flush status outside the five mapped values throws rather than falling back to a
            // default.
            InstrumentFlushStatus ConvertFlushStatus(FlushStatus flushStatus) => flushStatus switch
            {
                FlushStatus.NotConnected => InstrumentFlushStatus.NotConnected,
                FlushStatus.FlushingNotStarted => InstrumentFlushStatus.FlushingNotStarted,
                FlushStatus.FlushingInProgress => InstrumentFlushStatus.FlushingInProgress,
                FlushStatus.InProgressAndPending => InstrumentFlushStatus.FlushInProgressAnotherPending,
                FlushStatus.FlushingDone => InstrumentFlushStatus.FlushingDone,
                _ => throw new ArgumentOutOfRangeException(nameof(flushStatus))
            };

            // Requirement.042.151, US8244
            InstrumentPersistenceStatus GetOverallStatus(InstrumentPersistenceStatus mainStatus, InstrumentPersistenceStatus secondaryStatus)
            {
                // Only NotPersisted is raised, and only to PersistenceDisallowed; (NotPersisted,
                // PersistenceFailed) gives PersistenceDisallowed, while (PersistenceFailed,
                // NotPersisted) keeps PersistenceFailed.
                if (mainStatus == InstrumentPersistenceStatus.NotPersisted && (secondaryStatus == InstrumentPersistenceStatus.PersistenceDisallowed || secondaryStatus == InstrumentPersistenceStatus.PersistenceFailed))
                {
                    return InstrumentPersistenceStatus.PersistenceDisallowed;
                }
                return mainStatus;
            }
            #endregion
            return connectInfo;
        }

        /// <summary>
        /// A null session or an empty connection string is never wireless; otherwise the string is
        /// searched, case-sensitively, for the name of any wireless-only medium, such as
        /// "ReconnectMultipleBle".
        /// </summary>
        public static bool IsWirelessConnection(this MediumConnectionSession mediumConnection)
        {
            var connectionString = mediumConnection?.MediumConnectionString;
            if (string.IsNullOrEmpty(connectionString))
            {
                return false;
            }

            return MediumHelper.WirelessOnlyMedium.Any(m => connectionString.Contains(MediumHelper.MediumNameMapper[m]));
        }

        /// <summary>
        /// Marks a side true when its state has a non-empty communication port, and covers only the
        /// sides present in the connection state.
        /// </summary>
        public static Sideable<bool> SidesWithInstrument(this MediumConnectionSession mediumConnection)
        {
            var instrumentPresent = new Sideable<bool>();
            foreach (var side in mediumConnection.ConnectionState.StrictSides())
            {
                var connectionState = mediumConnection.ConnectionState.Value(side);
                instrumentPresent.Assign(side, !string.IsNullOrEmpty(connectionState.CommunicationPort));
            }

            return instrumentPresent;
        }

        /// <summary>
        /// Returns the first side state whose port equals the given one, or null when none matches.
        /// </summary>
        public static InstrumentConnectionState GetConnectionState(this MediumConnectionSession mediumConnection, string port) => 
            mediumConnection.ConnectionState.AsEnumerable().FirstOrDefault(e => e.CommunicationPort == port);

        /// <summary>
        /// Unlike GetConnectionState, an unmatched port throws ArgumentOutOfRangeException here
        /// instead of returning a default.
        /// </summary>
        public static StrictSide GetConnectionSide(this MediumConnectionSession mediumConnection, string port)
        {
            var connectionState = mediumConnection.ConnectionState;

            foreach (var side in connectionState.StrictSides())
            {
                if (connectionState.Value(side).CommunicationPort == port)
                {
                    return side;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(port), "Unknown communication port");
        }

        /// <summary>
        /// Case-sensitive substring test on the connection string; a null string gives false, but
        /// the session itself must not be null.
        /// </summary>
        public static bool IsRemoteAssistanceMedium(this MediumConnectionSession mediumConnection)
        {
            return mediumConnection.MediumConnectionString?.Contains("RemoteAssistance") == true;
        }

        /// <summary>
        /// Reconnecting is reported as connecting; every other status is cast by its numeric value.
        /// </summary>
        internal static InstrumentConnectionStatus ToSharedLogicInstrumentConnectionStatus(BusinessLogic.InstrumentConnectionStatus instrumentConnectionStatus)
        {
            if (instrumentConnectionStatus == BusinessLogic.InstrumentConnectionStatus.InstrumentReconnecting)
            {
                return InstrumentConnectionStatus.InstrumentConnecting;
            }

            return (InstrumentConnectionStatus)instrumentConnectionStatus;
        }

        internal static InstrumentPersistenceStatus ToSharedLogicInstrumentPersistenceStatus(BusinessLogic.InstrumentPersistenceStatus status)
        {
            return (InstrumentPersistenceStatus)status;
        }

        /// <summary>
        /// A null input yields an empty array, never null; otherwise each conflict is cast by
        /// numeric value into a new array of the same length.
        /// </summary>
        internal static ConnectConflictType[] ToSharedLogicConnectConflictType(BusinessLogic.ConnectConflictType[] conflictTypes)
        {
            var conflicts = Array.Empty<ConnectConflictType>();
            if (conflictTypes != null)
            {
                conflicts = new ConnectConflictType[conflictTypes.Length];
                for (int index = 0; index < conflictTypes.Length; index++)
                {
                    conflicts[index] = (ConnectConflictType)conflictTypes[index];
                }
            }

            return conflicts;
        }
    }
}
