/*
 * Reuses the mute overview to describe the shutdown control in the report. It overrides Behavior
 * to Shutdown and supplies the shutdown description prefix together with the shared push button
 * variant prefix. Everything else about producing the overview comes from MuteOverview, so mute
 * and shutdown share that logic and differ only in behavior and resource keys.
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
/// Exported as ShutdownReportOverview, not as MuteOverview, so it is resolved independently of
/// MuteReportOverview.
/// </summary>
[Export(typeof(ShutdownReportOverview))]
public class ShutdownReportOverview : MuteOverview
{
    /// <inheritdoc/>
    protected override string PushButtonVariantKeyPrefix => PushButtonVariantKeyPrefifx;

    /// <inheritdoc/>
    protected override string DescriptionKeyPrefix => ShutdownDescriptionKeyPrefix;

    /// <inheritdoc/>
    public override LocalControlBehavior Behavior => LocalControlBehavior.Shutdown;

    /// <summary>
    /// Hands the lazy services to MuteOverview's constructor as they are.
    /// </summary>
    [ImportingConstructor]
    public ShutdownReportOverview(
        Lazy<IPhoenixStringResolver> stringResolver,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ILocalControlsSupport> localControlSupport)
        : base(
              stringResolver,
              selectionSupport,
              localControlSupport)
    {
    }

    /// <summary>
    /// Factory delegate supplied by composition for creating instances on request.
    /// </summary>
    [ImportingFactory]
    public delegate ShutdownReportOverview Factory();
}
