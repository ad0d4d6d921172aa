/*
 * Builds the left/right overview data for one push-button local control: its header, its list of
 * description strings and its binaural coordination label and graphic. Initialize records which
 * sides have a selected instrument and stores each side's locale. Update then asks the
 * local-controls support whether the control's trimmer is enabled on each side, and lets the
 * subclass's UpdateSide fill LocalControlUsage and PushButtonVariants for that side. When both
 * sides hold compatible instruments, Update also sets or clears the coordination info, and it
 * finally rebuilds the description keys and items for each side. Resource keys are made from fixed
 * prefixes plus enum names and resolved in each side's locale, so Initialize must run before
 * Update, as Initialize(trimmers, locale) does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

public abstract class LocalControlsOverview : LocalControlsOverviewBase
{
    protected virtual string PushButtonVariantKeyPrefix { get; } = "String.PushButtons.PushButtonVariant.";

    protected virtual string DescriptionKeyPrefix { get; } = "String.PushButtons.Overview.Description.";

    public bool IsBinauralCoordinationEnabled { get; set; }

    public abstract LocalControlBehavior Behavior { get; }

    /// <summary>
    /// Resource keys for each side's description lines, built by GetDescriptionKey; null when the
    /// side has no usage or only Off.
    /// </summary>
    protected Sideable<string[]> DescriptionKeys { get; } = new Sideable<string[]>();

    protected abstract string TrimmerName { get; }

    protected abstract string BinauralTrimmerName { get; }

    /// <summary>
    /// Subclasses must record the side's LocalControlUsage, and where needed its
    /// PushButtonVariants, from whether the control trimmer is enabled; UpdateDescription later
    /// builds the description keys from that usage.
    /// </summary>
    protected abstract void UpdateSide(StrictSide side, Trimmer[] trimmers, bool trimmerValue);

    protected LocalControlsOverview(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<ILocalControlsSupport> localControlsSupport)
    : base(selectionSupport, stringResolver, localControlsSupport)
    {
    }

    public virtual void Initialize(string? locale = null)
    {
        InitializeBase();
        ObservableSideable<InstrumentKey> instruments = SelectionSupport.Value.Instruments;
        // Only the two strict sides are visited; HasInstrument is true when the selection holds an
        // instrument on that side.
        foreach (StrictSide item in new[] { StrictSide.Left, StrictSide.Right })
        {
            HasInstrument[item] = instruments[item] != null;
            // The locale stored here is the one every header and description resolver for this
            // side uses later.
            this[item].Locale = locale;
        }
    }

    public override string RightHeader
    {
        get
        {
            // The getter ignores the stored value and resolves the text again on each read, so it
            // follows the current Behavior and locale; the setter only stores the value through
            // SetBackingValue.
            return HeaderStringResolver(StrictSide.Right, Behavior)?.Invoke();
        }
        set
        {
            SetBackingValue(value);
        }
    }

    public override string LeftHeader
    {
        get
        {
            return HeaderStringResolver(StrictSide.Left, Behavior)?.Invoke();
        }
        set
        {
            SetBackingValue(value);
        }
    }

    /// <summary>
    /// Returns a resolver delegate rather than text; it is null when the side has no view model, so
    /// callers' ?.Invoke yields a null header.
    /// </summary>
    private Func<string>? HeaderStringResolver(StrictSide s, LocalControlBehavior b)
    {
        if (this[s] == null)
        {
            return null;
        }

        return PhoenixStringResolver.Value.GetStringResolver(GetHeaderKey(b, s), this[s]?.Locale);
    }

    protected void SetupOverviewItems(StrictSide side)
    {
        // Clearing first keeps repeated Update calls from adding the items a second time.
        base[side].Items.Clear();
        switch (side)
        {
            case StrictSide.Left:
                LeftHeader = HeaderStringResolver(side, Behavior)?.Invoke();
                break;
            case StrictSide.Right:
                RightHeader = HeaderStringResolver(side, Behavior)?.Invoke();
                break;
        }

        // When DescriptionKeys[side] is null, Count() lifts to a null int?, the comparison with
        // null is false and no items are added.
        for (int i = 0; i < DescriptionKeys[side]?.Count(); i++)
        {
            UIDataItem uIDataItem = new UIDataItem();
            // Each delegate captures its own copy of the index; it resolves the strings again when
            // it runs, so the text can change after this method returns.
            int behaviorIndex = i;
            uIDataItem.SetResourceDescriptionDelegate(() => GetDescriptionStrings(side)[behaviorIndex]);
            base[side].Items.Add(uIDataItem);
        }

        this[side].Description = GetDescriptionStrings(side);
    }

    public void Initialize(Trimmer[] trimmers, string? locale = null)
    {
        Initialize(locale);
        Update(trimmers);
    }

    public virtual void Update(Trimmer[] trimmers)
    {
        Sideable<bool> sideable = new Sideable<bool>();
        foreach (StrictSide sidesWithInstrument in SidesWithInstrument)
        {
            // The control trimmer's enabled flag is kept per side, so UpdateBinauralCoordination
            // can later choose a graphic from both flags.
            sideable.Assign(sidesWithInstrument, LocalControlsSupport.Value.IsLocalControlEnabled(TrimmerName, "LocalControl", sidesWithInstrument, trimmers));
            UpdateSide(sidesWithInstrument, trimmers, sideable.Value(sidesWithInstrument));
        }

        // Coordination is touched only when both sides have instruments and the base reports them
        // compatible; otherwise the Synchronize info keeps its earlier values.
        if (HasInstrument.Left && HasInstrument.Right && BinauralCompatibleInstruments)
        {
            UpdateBinauralCoordination(trimmers, sideable);
        }

        UpdateDescription(trimmers);
    }

    protected virtual string[] GetUsageKeyPart(StrictSide side, Trimmer[] trimmers)
    {
        // Default key part is each usage's enum name, e.g. usage [LongPress] gives ["LongPress"].
        return LocalControlUsage[side].Select((LocalControlUse usage) => usage.ToString()).ToArray();
    }

    protected virtual void UpdateBinauralCoordination(Trimmer[] trimmers, Sideable<bool> values)
    {
        // The binaural trimmer decides whether the synchronized label and graphic are shown at
        // all.
        IsBinauralCoordinationEnabled = LocalControlsSupport.Value.IsBinauralLocalControlEnabled(BinauralTrimmerName, trimmers);
        if (IsBinauralCoordinationEnabled)
        {
            base.Synchronize.LabelKey = GetBinauralCoordinationHeaderKey(Behavior);
            // The graphic depends on which sides have the control enabled (see
            // GetCoordinationGraphicKey).
            base.Synchronize.GraphicKey = GetCoordinationGraphicKey(values);
        }
        else
        {
            RemoveCoordinationInfo();
        }
    }

    protected void RemoveCoordinationInfo()
    {
        // Clears the label, sets the graphic to null (None maps to null) and turns the flag off.
        base.Synchronize.LabelKey = null;
        base.Synchronize.GraphicKey = GetCoordinationGraphicKey(PushButtonCoordination.None);
        IsBinauralCoordinationEnabled = false;
    }

    protected virtual string[]? GetDescriptionStrings(StrictSide side)
    {
        if (DescriptionKeys[side] == null)
        {
            return null;
        }

        // A Single variant uses the keys as they are; any other variant appends its name, e.g. key
        // "String.PushButtons.Overview.Description.LongPress" with Double becomes
        // "String.PushButtons.Overview.Description.LongPress.Double".
        if (PushButtonVariants[side] == PushButtonVariant.Single)
        {
            return DescriptionKeys[side].Select((string descriptionKey) => PhoenixStringResolver.Value.GetString(descriptionKey, this[side].Locale)).ToArray();
        }

        List<string> descriptions = new List<string>();
        foreach (string descriptionKey in DescriptionKeys[side])
        {
            string key = $"{descriptionKey}.{PushButtonVariants[side]}";
            descriptions.Add(PhoenixStringResolver.Value.GetString(key, this[side].Locale));
        }

        return descriptions.ToArray();
    }

    /// <summary>
    /// Side-aware hook whose default ignores the side; subclasses such as MuteOverview override it
    /// to choose the header per side.
    /// </summary>
    protected virtual string GetHeaderKey(LocalControlBehavior behavior, StrictSide side)
    {
        return GetHeaderKey(behavior);
    }

    protected string GetHeaderKey(LocalControlBehavior function)
    {
        return $"String.PushButtons.Overview.Header.{function}";
    }

    protected virtual string GetBinauralCoordinationHeaderKey(LocalControlBehavior behavior, StrictSide side)
    {
        return GetBinauralCoordinationHeaderKey(behavior);
    }

    protected string GetBinauralCoordinationHeaderKey(LocalControlBehavior function)
    {
        return $"String.PushButtons.Overview.BinauralCoordination.Header.{function}";
    }

    /// <summary>
    /// Maps the pair of side flags to a graphic, e.g. Left true and Right false gives
    /// "BinauralLeftOnly", and both false gives null.
    /// </summary>
    protected string GetCoordinationGraphicKey(Sideable<bool> values)
    {
        if (values.Left && values.Right)
        {
            return GetCoordinationGraphicKey(PushButtonCoordination.Binaural);
        }

        if (values.Left)
        {
            return GetCoordinationGraphicKey(PushButtonCoordination.BinauralLeftOnly);
        }

        if (values.Right)
        {
            return GetCoordinationGraphicKey(PushButtonCoordination.BinauralRightOnly);
        }

        return GetCoordinationGraphicKey(PushButtonCoordination.None);
    }

    protected virtual void UpdateDescription(Trimmer[] trimmers)
    {
        foreach (StrictSide sidesWithInstrument in SidesWithInstrument)
        {
            // The keys must be stored before SetupOverviewItems, which reads DescriptionKeys to
            // build the items.
            DescriptionKeys.Assign(sidesWithInstrument, GetDescriptionKey(sidesWithInstrument, trimmers));
            SetupOverviewItems(sidesWithInstrument);
            this[sidesWithInstrument].Refresh();
        }
    }

    protected virtual string[]? GetDescriptionKey(StrictSide side, Trimmer[] trimmers)
    {
        // No usage, or a single Off usage, means the side shows no description.
        if (base.LocalControlUsage?[side] == null || (base.LocalControlUsage[side].Length == 1 && base.LocalControlUsage[side].Single() == LocalControlUse.Off))
        {
            return null;
        }

        // Each key part gets the prefix, e.g. usage VeryLongPress gives
        // "String.PushButtons.Overview.Description.VeryLongPress".
        return GetUsageKeyPart(side, trimmers).Select((string usageKeyPart) => DescriptionKeyPrefix + usageKeyPart).ToArray();
    }

    private string GetCoordinationGraphicKey(PushButtonCoordination pushButtonCoordination)
    {
        // None yields null so that no coordination graphic is shown; any other value uses its enum
        // name as the key.
        if (pushButtonCoordination == PushButtonCoordination.None)
        {
            return null;
        }

        return pushButtonCoordination.ToString();
    }
}
