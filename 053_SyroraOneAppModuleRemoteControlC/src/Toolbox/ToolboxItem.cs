/*
 * Base for one toolbox entry: its bindable name, enabled and selected flags, and hooks that
 * subclasses override to track state, act when tapped and say whether a program supports the
 * entry. The public constructor sets the type and title and enables the entry; the protected one
 * only keeps the logger and performance service.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

/// <summary>
/// One toolbox entry: a feature with its title and selected/enabled state.
/// </summary>
public class ToolboxItem : ReactiveObject
{
    private readonly FeatureType _featureType;

    public ToolboxItem(FeatureType featureType, string title)
    {
        _featureType = featureType;
        Name = title;
        IsEnabled = true;
    }

    /// <summary>
    /// Leaves the feature type at its default value, Mute, and IsEnabled false unless the subclass
    /// overrides FeatureType or sets the flag.
    /// </summary>
    protected ToolboxItem(IAppLogger logger, IPerformanceMeasurementService performanceMeasurementService)
    {
        Logger = logger;
        PerformanceMeasurementService = performanceMeasurementService;
    }

    protected IAppLogger Logger { get; }

    protected IPerformanceMeasurementService PerformanceMeasurementService { get; }

    public virtual FeatureType FeatureType => _featureType;

    [Reactive] public string Name { get; set; }

    [Reactive] public bool IsEnabled { get; set; }

    [Reactive] public bool IsSelected { get; set; }

    /// <summary>
    /// By default every program supports the entry.
    /// </summary>
    public virtual IObservable<bool> IsSupported(HearingAidProgram program) => Observable.Return(true);

    public void StartTracking() => StartItemTracking();

    public Task ExecuteAsync() => ExecuteItemAction();

    protected virtual void StartItemTracking()
    {
    }

    protected virtual Task ExecuteItemAction() => Task.CompletedTask;
}
