/*
 * Builds the report's overview for the reject-call local control on top of EndCallControlOverview.
 * It reports the RejectCall behavior and uses the decline-or-end-call description prefix, so
 * rejecting and ending a call share one key family. Its prefixes are expression-bodied, so a new
 * string is built on each read.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;
using static Galmeria.Phoenix.GenieViews.UserInstructionReport.OverviewDescriptionKeyConstants;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// Exported under its own concrete type, separate from its base.
/// </summary>
[Export(typeof(RejectCallControlReportOverview))]
public class RejectCallControlReportOverview : EndCallControlOverview
{
    /// <inheritdoc/>
    protected override string PushButtonVariantKeyPrefix => PushButtonVariantKeyPrefifx;

    /// <inheritdoc/>
    protected override string DescriptionKeyPrefix => DeclineOrEndCallDescriptionKeyPrefix;

    /// <inheritdoc/>
    public override LocalControlBehavior Behavior => LocalControlBehavior.RejectCall; // as its base RejectCallControlOverview (the report looks the reject-or-end overview up by that name)

    /// <summary>
    /// Forwards the three lazy services unchanged, with no extra setup.
    /// </summary>
    [ImportingConstructor]
    public RejectCallControlReportOverview(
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
    /// Composition-provided factory for creating further instances without naming their
    /// dependencies.
    /// </summary>
    [ImportingFactory]
    public delegate RejectCallControlReportOverview Factory();
}
