/*
 * Sets up the shared unsupported-tools toggle-lock predicate for this application by supplying its
 * three lists to the base class. No steps are whitelisted, four tasks are blacklisted, and one
 * panel, the tinnitus volume control within the buttons-and-indicators task, is blacklisted.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.RemoteAssistance;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <inheritdoc cref="UnsupportedToolsToggleLockPredicateBase" />
  [Export(typeof(IRemoteAssistanceToggleLockPredicate), IsSingleton = true)]
  public class UnsupportedToolToggleLockPredicate : UnsupportedToolsToggleLockPredicateBase
  {
    /// <summary>
    /// Lazy handle to navigation control, which is also passed to the base constructor.
    /// </summary>
    private readonly Lazy<INavigationControl> navigationControl;

    /// <summary>
    /// Lazy handle to the event aggregator, which is also passed to the base constructor.
    /// </summary>
    private readonly Lazy<IEventAggregator> eventAggregator;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnsupportedToolToggleLockPredicate"/> class
    /// </summary>
    /// <param name="navigationControl">contains close utility method</param>
    /// <param name="eventAggregator">The event aggregator.</param>
    [ImportingConstructor]
    public UnsupportedToolToggleLockPredicate(
      Lazy<INavigationControl> navigationControl,
      Lazy<IEventAggregator> eventAggregator)
      : base(eventAggregator, navigationControl)
    {
      // The base constructor takes the aggregator first and the navigation control second, the
      // reverse of this constructor's parameter order.
      this.eventAggregator = eventAggregator;
      this.navigationControl = navigationControl;
    }

    /// <inheritdoc cref="UnsupportedToolsToggleLockPredicateBase.StepsWhitelist" />
    protected override string[] StepsWhitelist => Array.Empty<string>();

    /// <inheritdoc cref="UnsupportedToolsToggleLockPredicateBase.TasksBlacklist" />
    protected override string[] TasksBlacklist => new[]
    {
      "Tinnitus",
      "RealEarMeasurement",
      "RemAutoFit",
      "InstrumentUpdater",
    };

    /// <inheritdoc cref="UnsupportedToolsToggleLockPredicateBase.PanelsBlacklist" />
    protected override (string Task, string Panel)[] PanelsBlacklist
      => new[]
        {
          (taskId: "ButtonsAndIndicators", panelId: "TinnitusVolumeControlView"),
        };
  }
}
