/*
 * Adapts the answer-call overview for the user instruction report. It keeps all inherited
 * behaviour and only swaps in report resource key prefixes: the shared push button variant prefix
 * and the answer-call description prefix. It also reports the AnswerCall behavior. Instances come
 * from composition, through either the importing constructor or the Factory delegate.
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
/// Registered for composition under this concrete type, so it is resolved apart from its base
/// overview.
/// </summary>
[Export(typeof(AnswerCallControlReportOverview))]
public class AnswerCallControlReportOverview : AnswerCallControlOverview
{
    /// <inheritdoc/>
    protected override string PushButtonVariantKeyPrefix => PushButtonVariantKeyPrefifx;

    /// <inheritdoc/>
    protected override string DescriptionKeyPrefix => AnswerCallDescriptionKeyPrefix;

    /// <inheritdoc/>
    public override LocalControlBehavior Behavior => LocalControlBehavior.AnswerCall; // the name the report looks it up by (UserInstructionReportViewModel: overviews[AnswerCall])

    /// <summary>
    /// Passes the three lazy services through unchanged. Nothing is resolved here, because Lazy
    /// defers creating each service until its Value is first read.
    /// </summary>
    [ImportingConstructor]
    public AnswerCallControlReportOverview(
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
    /// Lets a consumer create more instances on demand without supplying the constructor's
    /// dependencies itself.
    /// </summary>
    [ImportingFactory]
    public delegate AnswerCallControlReportOverview Factory();
}
