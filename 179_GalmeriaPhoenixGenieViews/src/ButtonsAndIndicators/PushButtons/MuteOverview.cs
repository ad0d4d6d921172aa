/*
 * Overview for the mute push button, where a rechargeable instrument shows a "Shutdown" header
 * instead of "Mute". Initialize works out each side's rechargeability before it sets the label
 * keys that depend on it. A rechargeable side keeps a very-long-press usage even when mute is off.
 * If either side is rechargeable, binaural coordination is removed instead of being evaluated.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

[Export(typeof(MuteOverview), IsSingleton = false)]
public class MuteOverview : LocalControlsOverview
{
    protected const string HeaderKeyPrefix = "String.PushButtons.Overview.Header.";

    /// <summary>
    /// Per-side rechargeable flags; UpdateIsRechargeable replaces the whole object from the current
    /// selection.
    /// </summary>
    protected Sideable<bool> IsRechargeable = new Sideable<bool>();

    protected override string TrimmerName => "MuteOnOff";

    protected override string BinauralTrimmerName => "BinauralMuteOnOff";

    public override LocalControlBehavior Behavior => LocalControlBehavior.Mute;

    [ImportingConstructor]
    public MuteOverview(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<ILocalControlsSupport> localControlsSupport)
        : base(stringResolver, selectionSupport, localControlsSupport)
    {
    }

    public override void Initialize(string? locale = null)
    {
        base.Initialize(locale);
        // Must run before UpdateLabelKey, which reads IsRechargeable.
        UpdateIsRechargeable();
        UpdateLabelKey(StrictSide.Left);
        UpdateLabelKey(StrictSide.Right);
    }

    protected override void UpdateBinauralCoordination(Trimmer[] trimmers, Sideable<bool> values)
    {
        // A rechargeable instrument on either side clears the coordination info, whatever the
        // binaural trimmer says.
        if (IsRechargeable.Left || IsRechargeable.Right)
        {
            RemoveCoordinationInfo();
        }
        else
        {
            base.UpdateBinauralCoordination(trimmers, values);
        }
    }

    protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useMute)
    {
        // With single and double push buttons, mute goes on the double button: VeryLongPress for
        // instruments at the super-power fitting level, LongPress otherwise.
        if (useMute && LocalControlsSupport.Value.HasSingleAndDoublePushButton(side))
        {
            if (SelectionSupport.Value.HasSuperPowerFittingLevel(SelectionSupport.Value.Instruments[side].InstrumentId))
            {
                LocalControlUsage.Assign(side, LocalControlUse.VeryLongPress);
            }
            else
            {
                LocalControlUsage.Assign(side, LocalControlUse.LongPress);
            }

            PushButtonVariants.Assign(side, PushButtonVariant.Double);
        }
        else if (useMute || IsRechargeable.Value(side))
        {
            LocalControlUsage.Assign(side, LocalControlUse.VeryLongPress);
        }
        else
        {
            LocalControlUsage.Assign(side, LocalControlUse.Off);
        }
    }

    /// <summary>
    /// The header key is the side's label key, recomputed on each call so it follows the current
    /// rechargeability.
    /// </summary>
    protected override string GetHeaderKey(LocalControlBehavior behavior, StrictSide side)
    {
        UpdateLabelKey(side);
        return this[side].LabelKey;
    }

    protected virtual void UpdateLabelKey(StrictSide side)
    {
        // "Shutdown" is chosen only when the side has an instrument and it is rechargeable; in
        // every other case it is "Mute".
        this[side].LabelKey = ((HasInstrument[side] && IsRechargeable.Value(side)) ? "String.PushButtons.Overview.Header.Shutdown" : "String.PushButtons.Overview.Header.Mute");
    }

    protected void UpdateIsRechargeable()
    {
        ObservableSideable<InstrumentKey> instruments = SelectionSupport.Value.Instruments;
        IsRechargeable = new Sideable<bool>
        {
            Left = InstrumentFeatures.IsRechargeable(instruments.Left),
            Right = InstrumentFeatures.IsRechargeable(instruments.Right)
        };
    }

    [ImportingFactory]
    public delegate MuteOverview Factory();
}
