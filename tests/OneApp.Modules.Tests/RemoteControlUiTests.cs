using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.UI;
using Syrora.OneApp.Module.RemoteControl.UI.Root;

namespace OneApp.Modules.Tests;

/// <summary>The remote control UI (054) as its composition joins it to the core (053).</summary>
public sealed class RemoteControlUiTests
{
    /// <summary>
    /// Services of parts that cannot run here: the phone's camera (the camera permission is MAUI's Android
    /// implementation). Given as absent services.
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo.ICameraInfo),
    };

    [Fact]
    public void CompositionRegistersTheRemoteControlScreensWithViewModelsThatResolve()
    {
        using var host = new AppHost();
        var instruments = new InstrumentEqualizer(new BandGains(0, 0, 0));
        Compose(host, instruments);
        var uiAssembly = typeof(RemoteControlComposition).Assembly;
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var viewModels = mappings.Where(mapping => mapping.Value.Assembly == uiAssembly).Select(mapping => mapping.Key).ToList();
        try
        {
            var failures = new List<string>();
            foreach (var viewModel in viewModels)
            {
                try
                {
                    host.Container.Resolve(viewModel);
                }
                catch (Exception e)
                {
                    failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
                }
            }

            Assert.True(failures.Count == 0, string.Join("\n", failures));
            // Sheets and instruction pages of the sound control, the Auracast pages, plus the sound control view itself.
            Assert.Equal(27, viewModels.Count);
            Assert.NotNull(host.Resolve<RemoteControlViewModel>());
            Assert.IsType<RemoteControlViewFactory>(host.Resolve<IRemoteControlViewFactory>());
        }
        finally
        {
            // The mappings are process-wide: other tests resolve every registered view model in their own container.
            foreach (var viewModel in viewModels)
                mappings.TryRemove(viewModel, out _);
        }
    }

    [Fact]
    public async Task MicrophoneEqualiserSendsTheChosenBandsToTheHearingAids()
    {
        using var host = new AppHost();
        var instruments = new InstrumentEqualizer(new BandGains(1, 2, 3));
        Compose(host, instruments);
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        try
        {
            await host.Resolve<IMicEqualizerFlow>().StartAsync();
            var equaliser = Assert.IsType<MicEqualizerViewModel>(host.CurrentViewModel);
            Assert.Equal(new[] { 1d, 2d, 3d }, equaliser.Frequencies.Select(band => band.Value));

            // The knobs are dragged, then the chosen value is sent (a drag can stop between steps).
            equaliser.LowFrequency.Value = 4;
            equaliser.HighFrequency.Value = -5.6;
            Execute(equaliser.SelectedValueCommand);
            Execute(equaliser.RestoreCommand);

            Assert.Equal(new[] { new BandGains(4, 2, -5), new BandGains(0, 0, 0) }, instruments.Requests);
            Assert.Equal(new BandGains(0, 0, 0), instruments.CurrentBands);
        }
        finally
        {
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(RemoteControlComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    /// <summary>
    /// The remote control on the HAL wrapper (026) over the hearing-instrument stand-in, as the app composes them. The
    /// microphone equaliser is a UTL service only (the wrapper registers its band commands under UTL; the stand-in speaks
    /// GATT): the aids' microphone equaliser is given as the wrapper would report it.
    /// </summary>
    private static void Compose(AppHost host, InstrumentEqualizer instruments)
    {
        _ = new HearingAidsOnThePhone(host);
        RemoteControlComposition.Configure(host.Container);
        host.Container.RegisterInstance<IMicrophoneEqualizerManager>(instruments, IfAlreadyRegistered.Replace);
        // The pairing and firmware update modules the remote control starts (pairing's routing leads to troubleshooting).
        Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        // The phone's remote microphone as 030's Android composition registers it (its EmptyMicrophoneManager, internal to 030).
        host.Container.Register(typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.IRemoteMicrophoneManager),
            typeof(Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition).Assembly.GetType("Syrora.OneApp.Lib.MobileDevice.RemoteMicrophone.EmptyMicrophoneManager", true),
            ifAlreadyRegistered: IfAlreadyRegistered.Replace);
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service), IfAlreadyRegistered.Replace);
    }

    private static void Execute(ICommand command)
    {
        Assert.True(command.CanExecute(null));
        command.Execute(null);
    }

    /// <summary>The hearing aids' microphone equaliser as the HAL wrapper (026) reports it; these page tests run no HAL.</summary>
    private sealed class InstrumentEqualizer(BandGains bands) : IMicrophoneEqualizerManager
    {
        private readonly BehaviorSubject<BandGains> _bands = new(bands);

        public List<BandGains> Requests { get; } = new();

        public IObservable<BandGains> BandsStream => _bands;

        public BandGains CurrentBands => _bands.Value;

        public Task<bool> SetBandsAsync(BandGains bandGains)
        {
            Requests.Add(bandGains);
            _bands.OnNext(bandGains);
            return Task.FromResult(true);
        }

        public bool IsSupported() => true;
    }
}
