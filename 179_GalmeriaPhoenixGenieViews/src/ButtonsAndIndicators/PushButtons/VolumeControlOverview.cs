/*
 * Overview for the volume-control push button or control wheel. UpdateSide picks the usage from
 * the side's hardware: short press on the double button, a control-wheel usage, or short press on
 * a single button. When both sides have single push buttons, the description key part also carries
 * the press direction read from the control-direction trimmer.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

[Export(typeof(VolumeControlOverview), IsSingleton = false)]
public class VolumeControlOverview : LocalControlsOverview
{
    protected override string TrimmerName => "VolumeControlOnOff";

    protected override string BinauralTrimmerName => "BinauralVolumeControlOnOff";

    /// <summary>
    /// Trimmer that PushButtonTrimmerHelper reads to get the push-button change direction.
    /// </summary>
    protected virtual string ControlDirectionTrimmerName => "ControlDirectionOnOff";

    public override LocalControlBehavior Behavior => LocalControlBehavior.VolumeControl;

    [ImportingConstructor]
    public VolumeControlOverview(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<ILocalControlsSupport> localControlsSupport)
    : base(stringResolver, selectionSupport, localControlsSupport)
    {
    }

    protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useVc)
    {
        // Hardware decides the usage; the trimmer flag only chooses between that usage and Off,
        // and the double-button case also sets the Double variant.
        if (LocalControlsSupport.Value.HasSingleAndDoublePushButton(side))
        {
            LocalControlUsage.Assign(side, useVc ? LocalControlUse.ShortPress : LocalControlUse.Off);
            PushButtonVariants.Assign(side, PushButtonVariant.Double);
        }
        else if (LocalControlsSupport.Value.HasControlWheel(side))
        {
            LocalControlUsage.Assign(side, useVc ? LocalControlUse.VolumeControlWithControlWheel : LocalControlUse.Off);
        }
        else
        {
            // Stored as an explicit one-element array, the same shape that GetUsageKeyPart later
            // reads.
            LocalControlUsage.Assign(side, new LocalControlUse[1] { useVc ? LocalControlUse.ShortPress : LocalControlUse.Off });
        }
    }

    protected override string[] GetUsageKeyPart(StrictSide side, Trimmer[] trimmers)
    {
        LocalControlUse[] value = LocalControlUsage[side];
        // The direction suffix applies only when both sides have single push buttons and this side
        // uses ShortPress.
        if (LocalControlsSupport.Value.HasSinglePushButton(StrictSide.Left) && LocalControlsSupport.Value.HasSinglePushButton(StrictSide.Right) && value.Contains(LocalControlUse.ShortPress))
        {
            PushButtonChangeDirection pushButtonChangeDirection = PushButtonTrimmerHelper.GetPushButtonChangeDirection(trimmers, side, ControlDirectionTrimmerName);
            if (pushButtonChangeDirection != PushButtonChangeDirection.None)
            {
                // Gives, e.g., "ShortPress.<direction>", so the description key becomes the prefix
                // plus that part; Single() needs the usage array to hold exactly one entry.
                return new string[1] { $"{value.Single()}.{pushButtonChangeDirection}" };
            }
        }

        // No direction, or the conditions are not met: falls back to the plain usage names.
        return base.GetUsageKeyPart(side, trimmers);
    }

    [ImportingFactory]
    public delegate VolumeControlOverview Factory();
}
