/*
 * Adapts the mute overview for the user instruction report by giving it the report's push button
 * variant prefix and the mute description prefix. Both are auto-property initializers, so each
 * instance captures its strings once, and they are already set before the base constructor runs.
 * Behavior is left as inherited.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;
using static Galmeria.Phoenix.GenieViews.UserInstructionReport.OverviewDescriptionKeyConstants;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// Exported under its own concrete type rather than as MuteOverview.
/// </summary>
[Export(typeof(MuteReportOverview))]
public class MuteReportOverview : MuteOverview
{
    /// <inheritdoc/>
    protected override string PushButtonVariantKeyPrefix { get; } = PushButtonVariantKeyPrefifx;

    /// <inheritdoc/>
    protected override string DescriptionKeyPrefix { get; } = MuteDescriptionKeyPrefix;

    /// <summary>
    /// Forwards the lazy string resolver, selection support and local controls support to the base
    /// without resolving any of them.
    /// </summary>
    [ImportingConstructor]
    public MuteReportOverview(
        Lazy<IPhoenixStringResolver> stringResolver,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ILocalControlsSupport> localControlsSupport)
        : base(
              stringResolver,
              selectionSupport,
              localControlsSupport)
    {
    }

    /// <summary>
    /// Factory delegate that composition fills in to produce new MuteReportOverview instances on
    /// request.
    /// </summary>
    [ImportingFactory]
    public delegate MuteReportOverview Factory();
}
