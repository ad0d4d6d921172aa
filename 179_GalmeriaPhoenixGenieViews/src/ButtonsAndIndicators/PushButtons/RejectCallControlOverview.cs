/*
 * Overview for the reject-call push button, which is enabled by the call-control trimmer. It has
 * no binaural trimmer and marks binaural coordination as off on every side update.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

[Export(typeof(RejectCallControlOverview), IsSingleton = false)]
public class RejectCallControlOverview : LocalControlsOverview
{
    public override LocalControlBehavior Behavior => LocalControlBehavior.RejectCall;

    protected override string TrimmerName => "CallControlOnOff";

    /// <summary>
    /// No binaural trimmer exists for this control, so the name passed to the binaural check is
    /// null.
    /// </summary>
    protected override string? BinauralTrimmerName => null;

    [ImportingConstructor]
    public RejectCallControlOverview(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<ILocalControlsSupport> localControlsSupport)
    : base(stringResolver, selectionSupport, localControlsSupport)
    {
    }

    [RQM(28728, "https://defects.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=28728")]
    protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useCallControl)
    {
        // Reset on each side update.
        IsBinauralCoordinationEnabled = false;
        // Any kind of push button on the side is enough; reject call then uses a very long press.
        if (useCallControl && LocalControlsSupport.Value.HasAnyPushButton(side))
        {
            LocalControlUsage.Assign(side, LocalControlUse.VeryLongPress);
        }
        else
        {
            LocalControlUsage.Assign(side, LocalControlUse.Off);
        }
    }

    [ImportingFactory]
    public delegate RejectCallControlOverview Factory();
}
