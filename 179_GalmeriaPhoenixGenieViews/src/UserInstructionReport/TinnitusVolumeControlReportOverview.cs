/*
 * Adapts the tinnitus volume control overview for the user instruction report. Its description
 * prefix extends the volume control prefix with "Tinnitus.", so its keys fall under the volume
 * control key family. Unlike the push button report overviews, its base also needs fitting session
 * and CROS support. Prefixes are captured once per instance by initializers.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl;
using static Galmeria.Phoenix.GenieViews.UserInstructionReport.OverviewDescriptionKeyConstants;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// Exported under this concrete type for composition.
/// </summary>
[Export(typeof(TinnitusVolumeControlReportOverview))]
public class TinnitusVolumeControlReportOverview : TinnitusVolumeControlOverview
{
    /// <inheritdoc/>
    protected override string PushButtonVariantKeyPrefix { get; } = PushButtonVariantKeyPrefifx;

    /// <inheritdoc/>
    protected override string DescriptionKeyPrefix { get; } = TinnitusVolumeControlDescriptionKeyPrefix;

    /// <summary>
    /// Forwards all five lazy dependencies to the base in the same order. None is resolved here, so
    /// unused services are never created.
    /// </summary>
    [ImportingConstructor]
    public TinnitusVolumeControlReportOverview(
        Lazy<IPhoenixStringResolver> stringResolver,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IProvideFittingSession> provideFittingSession,
        Lazy<ICROSSupport> crosSupport,
        Lazy<ILocalControlsSupport> localControlsSupport)
        : base(
              stringResolver,
              selectionSupport,
              provideFittingSession,
              crosSupport,
              localControlsSupport)
    {
    }

    /// <summary>
    /// Delegate filled by composition to create instances on demand.
    /// </summary>
    [ImportingFactory]
    public delegate TinnitusVolumeControlReportOverview Factory();
}
