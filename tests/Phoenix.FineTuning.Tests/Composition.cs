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
                services.AddSingleton(type);
            }
            else
            {
                services.AddTransient(type);
            }

            foreach (var serviceType in exports.SelectMany(e => e.ServiceTypes).Distinct().Where(s => s != type))
            {
                var implementation = type;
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
