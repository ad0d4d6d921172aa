using System.Reflection;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.Common.Composition.Windows;
using Galmeria.Phoenix.Composition;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// Joins the business logic the way the program does: every class of the given assemblies that
/// carries [Export] is registered for its service types (one shared instance when IsSingleton),
/// on top of the logging composition (284). The container hands out Lazy&lt;T&gt; as the
/// program's container does.
/// </summary>
internal static class Composition
{
    private sealed class LazyService<T> : Lazy<T>
    {
        public LazyService(IServiceProvider provider) : base(() => provider.GetRequiredService<T>())
        {
        }
    }

    internal static ServiceCollection Services(params Assembly[] assemblies)
    {
        var services = new ServiceCollection();
        Register(services, assemblies);
        return services;
    }

    /// <summary>
    /// Adds the business logic of the given assemblies to a service collection (which may already hold the
    /// device layer); an export with a name ([Export("Name", ...)]) is registered under that name, which an
    /// [Instance("Name")] parameter asks for.
    /// </summary>
    internal static void Register(IServiceCollection services, params Assembly[] assemblies)
    {
        services.AddTransient(typeof(Lazy<>), typeof(LazyService<>));
        new ContainerConfiguration().Configure(services);
        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract))
        {
            var exports = type.GetCustomAttributes<ExportAttribute>().ToArray();
            if (exports.Length == 0)
            {
                continue;
            }

            bool singleton = exports.Any(e => e.IsSingleton);
            if (singleton)
            {
                services.AddSingleton(type, provider => Create(provider, type));
            }
            else
            {
                services.AddTransient(type, provider => Create(provider, type));
            }

            foreach (var named in exports.Where(e => e.ServiceName != null))
            {
                var implementation = type;
                foreach (var serviceType in named.ServiceTypes)
                {
                    services.AddKeyedTransient(serviceType, named.ServiceName, (provider, _) => provider.GetRequiredService(implementation));
                }
            }

            // Named exports stay reachable without their name too (the service host asks for "Implementation").
            foreach (var serviceType in exports.SelectMany(e => e.ServiceTypes).Distinct().Where(s => s != type))
            {
                var implementation = type;
                lock (Exporters)
                {
                    Exporters.GetOrAdd(serviceType, _ => new List<Type>()).Add(implementation);
                }
                if (singleton)
                {
                    services.AddSingleton(serviceType, provider => provider.GetRequiredService(implementation));
                }
                else
                {
                    services.AddTransient(serviceType, provider => provider.GetRequiredService(implementation));
                }
            }
        }
    }

    /// <summary>
    /// Builds an exported class through its [ImportingConstructor] (which may be internal), as the
    /// program's composition does: an array parameter takes every export of its element type, an
    /// optional parameter ([Instance(IsOptional = true)] or a default value) takes null when nothing
    /// is registered.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, List<Type>> Exporters = new();

    private static object Create(IServiceProvider provider, Type type)
    {
        var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var constructor = constructors.SingleOrDefault(c => c.GetCustomAttribute<ImportingConstructorAttribute>() != null)
            ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
        var arguments = constructor.GetParameters().Select(parameter =>
        {
            var parameterType = parameter.ParameterType;
            if (parameterType.IsArray && parameterType.GetElementType()!.IsGenericType && parameterType.GetElementType()!.GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                // One Lazy per export, each built only when its Value is read.
                var lazyType = parameterType.GetElementType()!;
                var serviceType = lazyType.GetGenericArguments()[0];
                List<Type> exporters;
                lock (Exporters)
                {
                    exporters = Exporters.TryGetValue(serviceType, out var list) ? list.ToList() : new List<Type>();
                }
                var lazies = Array.CreateInstance(lazyType, exporters.Count);
                for (int i = 0; i < exporters.Count; i++)
                {
                    var exporter = exporters[i];
                    var factory = typeof(Composition).GetMethod(nameof(LazyOf), BindingFlags.NonPublic | BindingFlags.Static)!.MakeGenericMethod(serviceType);
                    lazies.SetValue(factory.Invoke(null, new object[] { provider, exporter }), i);
                }

                return lazies;
            }

            if (parameterType.IsArray)
            {
                var all = provider.GetServices(parameterType.GetElementType()!).ToArray();
                var array = Array.CreateInstance(parameterType.GetElementType()!, all.Length);
                Array.Copy(all, array, all.Length);
                return array;
            }

            // A named instance where one is registered under the name (a Lazy of it is built when its Value is
            // read); else, as before, the service registered without a name.
            var name = parameter.GetCustomAttribute<InstanceAttribute>()?.ServiceName;
            var lazyOf = parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(Lazy<>) ? parameterType.GetGenericArguments()[0] : null;
            var isKeyed = provider.GetService<IServiceProviderIsKeyedService>();
            if (name != null && isKeyed != null && isKeyed.IsKeyedService(lazyOf ?? parameterType, name))
            {
                if (lazyOf != null)
                {
                    var factory = typeof(Composition).GetMethod(nameof(LazyNamed), BindingFlags.NonPublic | BindingFlags.Static)!.MakeGenericMethod(lazyOf);
                    return factory.Invoke(null, new object[] { provider, name });
                }

                return provider.GetRequiredKeyedService(parameterType, name);
            }

            bool optional = parameter.HasDefaultValue || parameter.GetCustomAttribute<InstanceAttribute>()?.IsOptional == true;
            return optional ? provider.GetService(parameterType) ?? (parameter.HasDefaultValue ? parameter.DefaultValue : null) : provider.GetRequiredService(parameterType);
        }).ToArray();
        return constructor.Invoke(arguments);
    }

    private static Lazy<T> LazyNamed<T>(IServiceProvider provider, string name) => new Lazy<T>(() => provider.GetRequiredKeyedService<T>(name));

    private static Lazy<T> LazyOf<T>(IServiceProvider provider, Type exporter) => new Lazy<T>(() => (T)provider.GetRequiredService(exporter));

    /// <summary>
    /// The fitting business logic of issue 9 (session storage, undo/redo, trimmer engine and manager, legalizer) with the
    /// hardware-abstraction facade (227) and its save-pipeline items over the device layer, as the program composes them;
    /// no instrument is connected (the jobs that need one use ConnectedFittingSessionAsync).
    /// </summary>
    internal static IServiceProvider FittingBusinessLogic(RecordingEventBroker broker, params Assembly[] more)
        => DeviceBusinessLogic(broker, new Dictionary<(string, string), System.Xml.Linq.XElement>(), more).Services;

    /// <summary>
    /// The fitting business logic with data logging (memory data manager, 239) joined to it.
    /// </summary>
    internal static IServiceProvider DataLoggingBusinessLogic(RecordingEventBroker broker)
        => FittingBusinessLogic(broker, Type.GetType("Galmeria.Phoenix.BusinessLogic.MemoryDataManager.MemoryDataManager, Galmeria.Phoenix.BusinessLogic.MemoryDataManager")!.Assembly);

    /// <summary>
    /// The spoken notification engine (270) with the fitting business logic, MpConfig's package provider and 227's device-data
    /// update manager over the device layer.
    /// </summary>
    internal static IServiceProvider SpokenNotificationBusinessLogic(RecordingEventBroker broker)
        => FittingBusinessLogic(broker, Type.GetType("Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine.SpokenNotificationEngine, Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine")!.Assembly);

    /// <summary>
    /// The transfer settings engine (275) with the trimmer business logic and the prescription, program, CROS and
    /// represcribe engines it calls.
    /// </summary>
    internal static IServiceProvider TransferSettingsBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants = null, params Assembly[] more)
        => TransferSettingsBusinessLogic(broker, components, variants, null, more);

    /// <summary>
    /// As above, with the installed instrument model's constants, production-register map and HIPC property values (the
    /// prescription of the target's programs and system reads them).
    /// </summary>
    internal static IServiceProvider TransferSettingsBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants,
        (Dictionary<string, object> Constants, System.Xml.Linq.XElement ProdRegsMap, Dictionary<string, Dictionary<string, string>> HipcProperties)? models, params Assembly[] more)
        => DeviceBusinessLogic(broker, components, variants ?? new Dictionary<string, string[]>(), models, FittingEngineAssemblies.Concat(new[] {
            typeof(Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.TransferSettingsEngineService).Assembly, typeof(Galmeria.Phoenix.BusinessLogic.TransferSettingsManager.TransferSettingsManager).Assembly }).Concat(more).ToArray()).Services;

    /// <summary>
    /// The prescription, program, CROS, represcribe, tinnitus and auto-fit engines the trimmer transformations and the
    /// program and transfer jobs call.
    /// </summary>
    internal static Assembly[] FittingEngineAssemblies => PrescriptionAssemblies.Concat(new[] {
            typeof(Galmeria.Phoenix.BusinessLogic.ProgramEngine.IProgramEngine).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.ProgramEngine.ProgramInfoHandler, Galmeria.Phoenix.BusinessLogic.ProgramEngine")!.Assembly,
            Type.GetType("Syrora.AudiologyService.ProgramService.ProgramInfoHandler, Syrora.AudiologyService.ProgramService")!.Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine.ValidateLocalControls, Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine")!.Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.ClientEngine.IClinicalDataEngine).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.TinnitusEngine.TinnitusEngineImplementation).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.AutoFitEngine.AutoFitEngineImplementation, Galmeria.Phoenix.BusinessLogic.AutoFitEngine")!.Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.CROSEngine.ICROSEngine).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.ReprescribeEngine.IReprescribeEngine).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.ReprescribeEngine.ReprescribeEngine, Galmeria.Phoenix.BusinessLogic.ReprescribeEngine")!.Assembly }).ToArray();

    /// <summary>
    /// The prescription engine (248) with the engines it uses, as the business-logic tests compose it.
    /// </summary>
    private static readonly Assembly[] PrescriptionAssemblies =
    {
        typeof(Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine.IAudiogramCategorization).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.RealEarEngine.IRealEarCalculator).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.RationaleEngine.RationaleCalculator).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native.NativeRationaleApi).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.AcousticalTransformation.AcousticalModelSerializer).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.PrescriptionService).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.PowerCategoryProvider).Assembly,
    };

    /// <summary>
    /// The settings validation engine (269) with the trimmer business logic; the prescription engine
    /// is reached only when invalid trimmers are re-prescribed.
    /// </summary>
    internal static IServiceProvider SettingsValidationBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components)
        => DeviceBusinessLogic(broker, components, PrescriptionAssemblies.Append(
            Type.GetType("Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine.SettingsValidationEngine, Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine")!.Assembly).ToArray()).Services;

    /// <summary>
    /// The trimmer business logic with the hardware-abstraction facade (227) joined to the device layer in one
    /// container: the device layer as its programs compose it (120 + 087) on the wired hearing-instrument
    /// stand-in (see tests/DeviceLayer.Managers.Tests), the facade's managers reach the instrument through it.
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host DeviceBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, params Assembly[] more)
        => DeviceBusinessLogic(broker, components, new Dictionary<string, string[]>(), more);

    /// <summary>
    /// As above, with the given variants in the installed product models (e.g. the program templates).
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host DeviceBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants, params Assembly[] more)
        => DeviceBusinessLogic(broker, components, variants, null, more);

    /// <summary>
    /// As above, with the installed instrument model's constants, production-register map and HIPC property values.
    /// </summary>
    internal static DeviceLayer.Managers.Tests.Host DeviceBusinessLogic(RecordingEventBroker broker, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants,
        (Dictionary<string, object> Constants, System.Xml.Linq.XElement ProdRegsMap, Dictionary<string, Dictionary<string, string>> HipcProperties)? models, params Assembly[] more)
    {
        return new DeviceLayer.Managers.Tests.Host(services =>
        {
            Register(services, new[] {
                typeof(Galmeria.Phoenix.BusinessLogic.ActionQueue.ActionQueue).Assembly,
                typeof(IEventBrokerSuspensionSupport).Assembly,
                Type.GetType("Galmeria.Phoenix.BusinessLogic.EventBroker.FittingEngineEventBrokerSuspensionSupport, Galmeria.Phoenix.BusinessLogic.EventBroker")!.Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.SessionStorage.SessionDataTransaction).Assembly,
                Type.GetType("Galmeria.Phoenix.BusinessLogic.UndoRedoManager.UndoRedoManager, Galmeria.Phoenix.BusinessLogic.UndoRedoManager")!.Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ConfigurationFacadeFactory).Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.TrimmerManager.TrimmerManager).Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.UtilityManagerFacade).Assembly,
                Type.GetType("Galmeria.Phoenix.BusinessLogic.TransformationEngine.TransformationEngine, Galmeria.Phoenix.BusinessLogic.TransformationEngine")!.Assembly,
                typeof(Galmeria.Phoenix.BusinessLogic.Legalizer.LegalizerLimitsFactory).Assembly }.Concat(more).ToArray());
            services.AddSingleton<IFittingEngineEventBroker>(broker);
            services.AddSingleton<IEnumerable<Galmeria.Phoenix.BusinessLogic.RealEarEngine.ConstantDefinition>>(Array.Empty<Galmeria.Phoenix.BusinessLogic.RealEarEngine.ConstantDefinition>());
            // The fitting software's configuration (285) over the device layer's configuration database, which also holds
            // the product models (MpConfig's services, 097) and the given component configuration documents.
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            // The instruments the fitting software fits, as its start's container build (176) registers them.
            services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
        }, model => global::Phoenix.BusinessLogic.Tests.ProductModels.Describe(model, models?.Constants ?? new Dictionary<string, object>(), variants, components,
            models?.ProdRegsMap, models?.HipcProperties));
    }

    /// <summary>
    /// The business logic joined to the device layer, with a fitting session whose left instrument is connected
    /// (exclusive connect) in the medium connection "session" and its settings saved.
    /// </summary>
    internal static Task<DeviceLayer.Managers.Tests.Host> ConnectedFittingSessionAsync(string sessionId, Dictionary<(string, string), System.Xml.Linq.XElement> components, params Assembly[] parts)
        => ConnectedFittingSessionAsync(sessionId, components, new Dictionary<string, string[]>(), new RecordingEventBroker(), null, parts);

    /// <summary>
    /// As above, with the given event broker; the session's left instrument is filled in by the given action before it is stored.
    /// </summary>
    internal static Task<DeviceLayer.Managers.Tests.Host> ConnectedFittingSessionAsync(string sessionId, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants, RecordingEventBroker broker, Action<SessionData> fill, params Assembly[] parts)
        => ConnectedFittingSessionAsync(sessionId, components, variants, broker, null, fill, parts);

    /// <summary>
    /// As above; the instrument is prepared by the given action before it is connected (e.g. made a new one).
    /// </summary>
    internal static async Task<DeviceLayer.Managers.Tests.Host> ConnectedFittingSessionAsync(string sessionId, Dictionary<(string, string), System.Xml.Linq.XElement> components, Dictionary<string, string[]> variants, RecordingEventBroker broker, Action<DeviceLayer.Managers.Tests.Host> prepare, Action<SessionData> fill, params Assembly[] parts)
    {
        var host = DeviceBusinessLogic(broker, components, variants, parts);
        prepare?.Invoke(host);
        var port = await host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive);
        Assert.True(host.Get<Galmeria.Phoenix.BusinessLogic.SessionStorage.ISessionStorage>().TryGetOrCreateSessionForWrite(sessionId, out var create));
        using (create)
        {
            create.Session.SessionId = sessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData() };
            fill?.Invoke(create.Session);
            create.Commit();
        }

        Assert.True(host.Get<Galmeria.Phoenix.BusinessLogic.SessionStorage.IMediumConnectionStorage>().TryGetOrCreateMediumConnectionForWrite("session", out var medium));
        using (medium)
        {
            medium.Session.MediumConnectionId = "session";
            medium.Session.FittingSessionId = sessionId;
            medium.Session.ConnectionState = new Sideable<InstrumentConnectionState> { Left = new InstrumentConnectionState
            {
                CommunicationPort = port, ConnectionStatus = InstrumentConnectionStatus.Connected, PersistenceStatus = InstrumentPersistenceStatus.Persisted,
            } };
            medium.Commit();
        }

        return host;
    }

}

/// <summary>
/// Listens to the business logic's callbacks (the application's event broker listens the same way).
/// </summary>
internal sealed class RecordingEventBroker : AbstractEventBroker
{
    internal List<(string SessionId, string[] Undo, string[] Redo)> UndoRedoChanges { get; } = new();

    internal List<string> RequeriedSessions { get; } = new();

    internal List<string> ProgramEvents { get; } = new();

    public override void ProgramLinkingChanged(string fittingSessionId, bool enabled) => ProgramEvents.Add($"Linking {enabled}");

    public override void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId) => ProgramEvents.Add($"Active {activeSlotId}");

    public override void UndoRedoActionsChanged(string fittingSessionId, string[] undoActions, string[] redoActions)
    {
        UndoRedoChanges.Add((fittingSessionId, undoActions, redoActions));
    }

    public override void InstrumentSettingsRequerySuggested(string fittingSessionId)
    {
        RequeriedSessions.Add(fittingSessionId);
    }

    internal List<(StrictSide Side, TechnicalMode Mode)> TechnicalModesInitialized { get; } = new();

    internal List<(string IndicatorId, string State)> IndicatorDemos { get; } = new();

    internal List<(StrictSide Side, string Risk)> FeedbackIndications { get; } = new();

    public override void FeedbackIndicatorChanged(string fittingSessionId, string riskKey, StrictSide side)
    {
        lock (FeedbackIndications)
        {
            FeedbackIndications.Add((side, riskKey));
        }
    }

    public override void IndicatorDemoStarted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
    {
        IndicatorDemos.Add((indicatorId, "started"));
    }

    public override void IndicatorDemoCompleted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
    {
        IndicatorDemos.Add((indicatorId, "completed"));
    }

    public override void TechnicalMeasurementInitialized(string fittingSessionId, StrictSide side, TechnicalMode mode)
    {
        TechnicalModesInitialized.Add((side, mode));
    }
}
