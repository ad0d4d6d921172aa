using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DryIoc;
using Syrora.MpHal.MediumService;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace OneApp.Libs.Tests;

/// <summary>
/// On a medium that gives a detection timeout (as the phone's BLE medium does) the HAL detects with its timed
/// strategy: pairing detects discoverable instruments (DiscoverInstruments), reconnecting with detection detects the
/// already bonded instruments on the known ports (026's direct detect, AlreadyBondedInstruments).
/// </summary>
public class HalTimedMediumJobTests
{
    [Fact]
    public async Task ReconnectWithDetectionFindsTheBondedInstrumentOnItsKnownPort()
    {
        using var host = new HalHost();
        host.App.Container.RegisterInstance(TimedMedium.Wrap(host.Models.Medium), IfAlreadyRegistered.Replace);
        host.StartDatabase();
        host.Resolve<ISessionManager>().Initialize();
        var tracker = host.Resolve<ISessionStateTracker>();
        var sessionId = await tracker.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));
        var pairing = host.Resolve<IPairingManager>();
        var group = await pairing.DetectHearingInstrumentsAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await pairing.SelectHearingInstrumentsAsync(group);
        await pairing.ConnectHearingInstrumentsAsync(group, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await host.Resolve<Syrora.MpHal.HIConnectionManager.IHIConnectionManager>().DisconnectAsync(sessionId, group.Left.Port);
        await tracker.FirstAsync(s => s.LeftConnectionStatus is DisconnectedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(10));

        await host.Resolve<IReconnectionManager>().ReconnectAsync([group.Left.Port], withDetection: true).WaitAsync(TimeSpan.FromSeconds(60));
        var state = await tracker.FirstAsync(s => s.LeftConnectionStatus is ConnectedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(group.Left.Port, state.SelectedHearingInstruments.Left.Port);
    }

    /// <summary>
    /// The wired medium stand-in with the detection timeout the phone's BLE medium properties give (20 s).
    /// </summary>
    public class TimedMedium : DispatchProxy
    {
        private IMediumService medium;

        public static IMediumService Wrap(IMediumService medium)
        {
            var proxy = Create<IMediumService, TimedMedium>();
            ((TimedMedium)(object)proxy).medium = medium;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            object result = null;
            try
            {
                result = targetMethod.Invoke(medium, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }

            return targetMethod.Name == nameof(IMediumService.GetMediumPropertiesAsync) && ((string[])args[1] is not { Length: > 0 } names || names.Contains("DetectionTimeout"))
                ? WithDetectionTimeoutAsync((Task<IReadOnlyDictionary<string, MediumProperty>>)result)
                : result;
        }

        private static async Task<IReadOnlyDictionary<string, MediumProperty>> WithDetectionTimeoutAsync(Task<IReadOnlyDictionary<string, MediumProperty>> properties) =>
            new Dictionary<string, MediumProperty>(await properties) { ["DetectionTimeout"] = new MediumProperty("DetectionTimeout", typeof(int), 20000, false) };
    }
}
