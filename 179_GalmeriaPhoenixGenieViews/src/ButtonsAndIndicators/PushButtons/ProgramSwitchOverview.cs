/*
 * Overview for the program-switch push button. It maps whether the program-change trimmer is
 * enabled on a side to a short or long press, depending on the push-button hardware and on whether
 * volume control is active. Binaural coordination uses the binaural program-change trimmer through
 * the base class.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

[Export(typeof(ProgramSwitchOverview), IsSingleton = false)]
public class ProgramSwitchOverview : LocalControlsOverview
{
    protected override string TrimmerName => "ProgramChangeOnOff";

    protected override string BinauralTrimmerName => "BinauralProgramChangeOnOff";

    public override LocalControlBehavior Behavior => LocalControlBehavior.ProgramSwitch;

    [ImportingConstructor]
    public ProgramSwitchOverview(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<ILocalControlsSupport> localControlsSupport)
    : base(stringResolver, selectionSupport, localControlsSupport)
    {
    }

    protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useProgramSwitch)
    {
        if (useProgramSwitch)
        {
            // Only used in the second branch, for sides without the single-and-double push button.
            bool isAnyVolumeControlEnabled = base.LocalControlsSupport.Value.IsAnyVolumeControlEnabled(side, trimmers);
            if (base.LocalControlsSupport.Value.HasSingleAndDoublePushButton(side))
            {
                // On instruments with single and double push buttons, program switch is a short
                // press on the single button; the SingleOfDouble variant adds ".SingleOfDouble" to
                // each description key.
                base.LocalControlUsage.Assign(side, LocalControlUse.ShortPress);
                base.PushButtonVariants.Assign(side, PushButtonVariant.SingleOfDouble);
            }
            else if (isAnyVolumeControlEnabled && !base.LocalControlsSupport.Value.HasControlWheel(side))
            {
                base.LocalControlUsage.Assign(side, LocalControlUse.LongPress);
            }
            else
            {
                base.LocalControlUsage.Assign(side, LocalControlUse.ShortPress);
            }
        }
        else
        {
            // Trimmer disabled: usage Off, so GetDescriptionKey returns null and no description is
            // shown.
            base.LocalControlUsage.Assign(side, LocalControlUse.Off);
        }
    }

    [ImportingFactory]
    public delegate ProgramSwitchOverview Factory();
}
