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

            foreach (var serviceType in exports.SelectMany(e => e.ServiceTypes).Distinct().Where(s => s != type))
            {
                var implementation = type;
                Exporters.GetOrAdd(serviceType, _ => new List<Type>()).Add(implementation);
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

        return services;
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
                var exporters = Exporters.TryGetValue(serviceType, out var list) ? list : new List<Type>();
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

            bool optional = parameter.HasDefaultValue || parameter.GetCustomAttribute<InstanceAttribute>()?.IsOptional == true;
            return optional ? provider.GetService(parameterType) ?? (parameter.HasDefaultValue ? parameter.DefaultValue : null) : provider.GetRequiredService(parameterType);
        }).ToArray();
        return constructor.Invoke(arguments);
    }

    private static Lazy<T> LazyOf<T>(IServiceProvider provider, Type exporter) => new Lazy<T>(() => (T)provider.GetRequiredService(exporter));

    /// <summary>
    /// The fitting business logic of issue 9 with the session storage it runs on; the instrument
    /// side (hardware-abstraction facade, part 227) is not in the build yet.
    /// </summary>
    internal static ServiceProvider FittingBusinessLogic(RecordingEventBroker broker)
    {
        var services = Services(
            typeof(Galmeria.Phoenix.BusinessLogic.ActionQueue.ActionQueue).Assembly,
            typeof(IEventBrokerSuspensionSupport).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.EventBroker.FittingEngineEventBrokerSuspensionSupport, Galmeria.Phoenix.BusinessLogic.EventBroker")!.Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.SessionStorage.SessionDataTransaction).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.UndoRedoManager.UndoRedoManager, Galmeria.Phoenix.BusinessLogic.UndoRedoManager")!.Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager.TechnicalMeasurementManager, Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager")!.Assembly);
        services.AddSingleton<IFittingEngineEventBroker>(broker);
        services.AddSingleton(NotLanded<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IFittingManagerFacade>.Create());
        services.AddSingleton<Galmeria.Phoenix.BusinessLogic.SessionStorage.ISaveSessionPipelineItem, NoInstrumentSavePipelineItem>();
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// The fitting business logic with the trimmer engine (279) and trimmer manager (281); the
    /// installed configuration model is given as tables (no variants, no constants), and the
    /// instrument model (IQueryHipcModel) is not reached on these paths.
    /// </summary>
    internal static ServiceProvider TrimmerBusinessLogic(RecordingEventBroker broker)
    {
        var services = Services(
            typeof(Galmeria.Phoenix.BusinessLogic.ActionQueue.ActionQueue).Assembly,
            typeof(IEventBrokerSuspensionSupport).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.EventBroker.FittingEngineEventBrokerSuspensionSupport, Galmeria.Phoenix.BusinessLogic.EventBroker")!.Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.SessionStorage.SessionDataTransaction).Assembly,
            Type.GetType("Galmeria.Phoenix.BusinessLogic.UndoRedoManager.UndoRedoManager, Galmeria.Phoenix.BusinessLogic.UndoRedoManager")!.Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ConfigurationFacadeFactory).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.TrimmerManager.TrimmerManager).Assembly);
        services.AddSingleton<IFittingEngineEventBroker>(broker);
        services.AddSingleton(NotLanded<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IFittingManagerFacade>.Create());
        services.AddSingleton<Galmeria.Phoenix.BusinessLogic.SessionStorage.ISaveSessionPipelineItem, NoInstrumentSavePipelineItem>();
        services.AddSingleton<Syrora.MpConfig.IQueryVariabilityModel>(new VariabilityModel(new Dictionary<string, string[]>()));
        services.AddSingleton<Syrora.MpConfig.IQueryConstantsModel>(new ConstantsModel(new Dictionary<string, object>()));
        services.AddSingleton(NotLanded<Syrora.MpConfig.IQueryHipcModel>.Create());
        services.AddSingleton(NotLanded<Galmeria.Phoenix.BusinessLogic.Legalizer.ILegalizerEngine>.Create());
        services.AddSingleton(NotLanded<Galmeria.Phoenix.BusinessLogic.Legalizer.ILegalizerLimitsFactory>.Create());
        services.AddSingleton(NotLanded<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IBinauralPairing>.Create());
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Stands for a part that is not in the build yet (the hardware-abstraction facade, issue 10):
    /// any call into it fails, so a test passes only on paths that never reach the instrument.
    /// </summary>
    internal class NotLanded<T> : DispatchProxy
    {
        internal static T Create() => DispatchProxy.Create<T, NotLanded<T>>();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            throw new NotSupportedException($"{typeof(T).Name}.{targetMethod.Name}: part not in the build");
        }
    }
}

/// <summary>
/// Listens to the business logic's callbacks (the application's event broker listens the same way).
/// </summary>
internal sealed class RecordingEventBroker : AbstractEventBroker
{
    internal List<(string SessionId, string[] Undo, string[] Redo)> UndoRedoChanges { get; } = new();

    internal List<string> RequeriedSessions { get; } = new();

    public override void UndoRedoActionsChanged(string fittingSessionId, string[] undoActions, string[] redoActions)
    {
        UndoRedoChanges.Add((fittingSessionId, undoActions, redoActions));
    }

    public override void InstrumentSettingsRequerySuggested(string fittingSessionId)
    {
        RequeriedSessions.Add(fittingSessionId);
    }

    internal List<(StrictSide Side, TechnicalMode Mode)> TechnicalModesInitialized { get; } = new();

    public override void TechnicalMeasurementInitialized(string fittingSessionId, StrictSide side, TechnicalMode mode)
    {
        TechnicalModesInitialized.Add((side, mode));
    }
}

/// <summary>
/// Takes the place of the save-pipeline items of the hardware-abstraction facade (part 227, not in
/// the build yet) for sessions with no instrument connected: nothing is written to a device.
/// </summary>
internal sealed class NoInstrumentSavePipelineItem : Galmeria.Phoenix.BusinessLogic.SessionStorage.ISaveSessionPipelineItem
{
    public void Process(Galmeria.Phoenix.BusinessLogic.SessionData storedSessionData, Galmeria.Phoenix.BusinessLogic.SessionData processedSessionData)
    {
    }

    public Task ProcessAsync(Galmeria.Phoenix.BusinessLogic.SessionData storedSessionData, Galmeria.Phoenix.BusinessLogic.SessionData processedSessionData, Galmeria.Phoenix.BusinessLogic.SessionStorage.CommitSessionDataTransactionSettings commitSettings) => Task.CompletedTask;
}
