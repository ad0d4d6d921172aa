using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;
using Phoenix.FineTuning.Tests;

namespace Phoenix.Managers.Tests;

public class DetectConnectTests
{
    private const string SessionId = "fitting-detect";

    [Fact]
    public async Task AWiredHearingAidIsDetectedThroughTheDetectManager()
    {
        var host = Compose();
        var instrument = await DetectAsync(host);

        // The stand-in's instrument is in the medium connection of the session, with its serial number and the product
        // configuration its HIID names.
        Assert.Equal("20264711", instrument.Serial);
        Assert.NotNull(instrument.HipcConfiguration);
    }

    /// <summary>
    /// The business logic (192 093 267 227 278 209 211) composed on the device layer with the wired hearing-instrument stand-in.
    /// </summary>
    private static DeviceLayer.Managers.Tests.Host Compose()
    {
        return new DeviceLayer.Managers.Tests.Host(services =>
        {
            FineTuning.Tests.Composition.Register(services,
                typeof(ActionQueue).Assembly,
                typeof(IEventBrokerSuspensionSupport).Assembly,
                Type.GetType("Galmeria.Phoenix.BusinessLogic.EventBroker.FittingEngineEventBrokerSuspensionSupport, Galmeria.Phoenix.BusinessLogic.EventBroker")!.Assembly,
                typeof(SessionDataTransaction).Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.UtilityManagerFacade).Assembly,
                Type.GetType("Galmeria.Phoenix.BusinessLogic.TransformationEngine.TransformationEngine, Galmeria.Phoenix.BusinessLogic.TransformationEngine")!.Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectEngine.Converters).Assembly,
                typeof(Utils).Assembly);
            // Open generic exports (211's LoggingSupport<T>) are registered as open generics, as the program's container resolves them.
            foreach (var open in services.Where(d => d.ServiceType.IsGenericTypeDefinition && d.ImplementationFactory != null).ToList())
            {
                services.Remove(open);
            }

            services.AddSingleton(typeof(ILoggingSupport<>), typeof(Utils).Assembly.GetType("Galmeria.Phoenix.BusinessLogic.DetectConnectManager.LoggingSupport`1")!);
            services.AddSingleton<IFittingEngineEventBroker>(new RecordingEventBroker());
            // The fitting software's configuration (285) over the device layer's configuration database, which also holds
            // the product models (MpConfig's services, 097).
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            // Engines the detection does not reach (they serve the connect flow's settings work).
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<Galmeria.Phoenix.BusinessLogic.SelectionEngine.ISelectionEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.Configuration.LegacyHandling.ILegacyHandling>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.ICoreDumpLoggingReader>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.IPrescriptionEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ITrimmerEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.ProgramEngine.IProgramEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.DetectConnectManager.IKnowCorrelationId>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.SelectionEngine.IInstrumentSelectionEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.EventBroker.ICacheBroker>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.ProgramEngine.IProgramInfoHandler>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.ReprescribeEngine.IReprescribeEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.SelectionEngine.IIncompatibleProgramsHandler>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.IInSituAudiometryEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.AutoFitEngine.IAutoFitEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine.IBinauralSettingsValidationEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine.IValidateLocalControls>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine.ISettingsValidationEngine>.Create());
            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine.ISpokenNotificationEngine>.Create());
            // [ImportingFactory] delegates (209, 211), built as the program's container builds them: the delegate's
            // arguments, the other constructor parameters from the container.
            foreach (var factoryType in new[] { typeof(Utils).Assembly, typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectEngine.Converters).Assembly }
                .SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(Delegate)) && t.DeclaringType != null && t.GetCustomAttributes(true).Any(a => a.GetType().Name == "ImportingFactoryAttribute")))
            {
                services.AddSingleton(factoryType, provider =>
                {
                    var arguments = factoryType.GetMethod("Invoke")!.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                    var constructor = factoryType.DeclaringType!.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                    var values = constructor.GetParameters().Select(p => (System.Linq.Expressions.Expression)arguments.FirstOrDefault(a => a.Name == p.Name && a.Type == p.ParameterType)
                        ?? System.Linq.Expressions.Expression.Constant(provider.GetService(p.ParameterType), p.ParameterType));
                    return System.Linq.Expressions.Expression.Lambda(factoryType, System.Linq.Expressions.Expression.New(constructor, values), arguments).Compile();
                });
            }

            services.AddSingleton(FineTuning.Tests.Composition.NotLanded<global::Galmeria.Phoenix.BusinessLogic.PersonalizationEngine.IPersonalizationEngine>.Create());
            // The serial programming medium as the detect manager names it.
            services.AddSingleton<Syrora.MpHal.MediumService.IMediumDetection>(new HearingInstrument.StandIn.WiredMediumDetection("Serial", "name=Serial;serialNo=0;"));
        }, model =>
        {
            global::Phoenix.BusinessLogic.Tests.ProductModels.Describe(model, new Dictionary<string, object>(), new Dictionary<string, string[]>());
            // The instrument's hardware platform: a removable speaker with its fitting level.
            model.HardwarePlatformVariations = DeviceLayer.Engines.Tests.ModelFixture.RemovableSpeakerVariations();
        });
    }

    /// <summary>
    /// Starts the detection of a new session on the serial programming medium; gives the instrument it found.
    /// </summary>
    private static async Task<Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument> DetectAsync(DeviceLayer.Managers.Tests.Host host)
    {
        Assert.True(host.Get<ISessionStorage>().TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData>();
            create.Commit();
        }

        var detectManager = host.Services.GetRequiredKeyedService<IDetectManagerBase<IQueueExclusivityContext, Task>>("Implementation");
        var queue = host.Get<IActionQueue>();
        queue.QueueYieldableAsyncAction(SessionId, context => detectManager.StartDetection(context, CommunicationMedium.WiredSerial, false));
        await queue.WaitForPendingActionsAsync(SessionId);

        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var medium) && medium.DetectedInstruments?.Length > 0);

        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(SessionId, out var detected));
        return Assert.Single((detected.DetectedInstruments ?? []).OfType<Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument>());
    }
}
