/*
 * Reads the battery level of each hearing instrument through the remote control manager and packs
 * the left and right results into one HiData pair. A failed read is logged and becomes a null
 * level, so one failing side does not fail the whole command.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Gatt
{
    public sealed class GetBatteryDataGattCommand
        (ILegacyRemoteControlManager remoteControlManager,
        IAppLogger<GetBatteryDataGattCommand> logger) : IGetBatteryDataCommand
    {
        private readonly ILegacyRemoteControlManager _remoteControlManager = remoteControlManager;

        private readonly IAppLogger<GetBatteryDataGattCommand> _logger = logger;

        public CommandPriority Priority => CommandPriority.Standard;

        public async Task<HiData<BatteryRawData>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
        {
            // The session state calls the delegate with a session id and an instrument, and the
            // side and level tuples it returns are collected in l.
            var l = await currentSessionState.ExecuteParallelOnActivatedAsync(GetBatteryLevelAsync);

            // If no tuple has this side, SingleOrDefault yields the default tuple, so Project gets
            // a null level; two tuples for one side would throw.
            var left = BatteryGattExtensions.Project(l.SingleOrDefault((tuple) => tuple.Item1 == Side.Left).Item2);
            var right = BatteryGattExtensions.Project(l.SingleOrDefault((tuple) => tuple.Item1 == Side.Right).Item2);
            return new HiData<BatteryRawData>(left, right);
        }

        private async Task<(Side, int?)> GetBatteryLevelAsync(string sessionId, IHearingInstrument hi)
        {
            try
            {
                var batteryInfo = await _remoteControlManager.GetBatteryInfoAsync(sessionId, hi.Port);
                return (hi.Side, batteryInfo.Level);
            }
            catch (Exception exception)
            {
                ((IAppLogger)_logger).Error(exception, "Error occured while trying to read battery data", "GetBatteryLevelAsync");
                // Keeping the side with a null level lets ExecuteAsync pass null to Project, as it
                // does for an absent side.
                return (hi.Side, null);
            }
        }
    }
}
