using System.Reflection;
using DryIoc;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.DeviceUpdateManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace OneApp.Libs.Tests;

public partial class HalPairingJobTests
{
    /// <summary>
    /// The paired instrument reports the update state an interrupted primary update left (its AppState detect info);
    /// the instrument stand-in has no device update session, so the chip service's is opened as the instrument would
    /// open it: the HAL's device update session resumes in the failed primary update.
    /// </summary>
    [Fact]
    public async Task SavedFailedPrimaryUpdateStateResumesAsAFailedPrimaryUpdate()
    {
        using var host = new HalHost();
        host.App.Container.RegisterInstance(UpdateSessionOpening.Over(host.Resolve<IChipService>()), IfAlreadyRegistered.Replace);
        await StartAsync(host);
        var group = await PairAsync(host);
        var sessionId = host.Resolve<ISessionStateTracker>().CurrentState.SessionId;
        var instrument = host.Resolve<IChipService>().GetSessionData(sessionId).DetectedInstruments[group.Left.Port];
        instrument.DetectInformation = new Dictionary<string, object>(instrument.DetectInformation) { ["AppState.DFU.UpdateStatus"] = "UpdatingPrimaryFailed" };
        var manager = host.Resolve<IDeviceUpdateManager>();
        var ready = new TaskCompletionSource<UpdateStatusChangedEventArgs>();
        manager.DeviceUpdateStatusChanged += (_, e) => ready.TrySetResult(e);

        await manager.BeginUpdateSessionAsync(sessionId, group.Left.Port, Guid.NewGuid(), group.Left.IdentificationData.SerialNumber);
        var status = await ready.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal((DeviceUpdateStatus.ReadyForUpdate, DeviceUpdateStateName.FailedPrimary), (status.Status, status.UpdateStateName));
    }

    /// <summary>The chip service, whose device update connection opens at once.</summary>
    public class UpdateSessionOpening : DispatchProxy
    {
        private IChipService _chipService;

        public static IChipService Over(IChipService chipService)
        {
            var proxy = Create<IChipService, UpdateSessionOpening>();
            ((UpdateSessionOpening)(object)proxy)._chipService = chipService;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(IChipService.ConnectAsync) && args[3] is SessionType.DeviceUpdate
                ? Task.CompletedTask
                : method.Invoke(_chipService, args);
    }
}
