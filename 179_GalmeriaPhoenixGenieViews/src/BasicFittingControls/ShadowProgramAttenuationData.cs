/*
 * Specializes global phone program attenuation for one ear. Its trimmer counts as available only
 * when the active program on this ear is a shadow and the other ear holds a manual phone or
 * auditorium program in the same slot. Availability combines the base trimmer check with a lookup
 * in the current program configuration by the active slot's index. Trimmer changes reach the base
 * only while available. Every program manager state change re-runs Initialize, so the state
 * follows the active program. Instances come from the Factory delegate, which supplies the side.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.BasicFittingControls;

[Export(typeof(ShadowProgramAttenuationData))]
public class ShadowProgramAttenuationData : GlobalPhoneProgramAttenuationData
{
    private readonly Lazy<IProgramManager> programManager;
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private readonly Lazy<IProgramInfoProvider> programInfoProvider;
    /// <summary>
    /// Held as nullable; when it has no value, CheckAvailability tests each available side instead
    /// of one.
    /// </summary>
    private readonly StrictSide? side;

    [ImportingConstructor]
    public ShadowProgramAttenuationData(
                                        StrictSide side,
                                        Lazy<ITrimmerManager> trimmerManager,
                                        Lazy<IUndoRedoManager> undoRedoManager,
                                        Lazy<IProgramManager> programManager,
                                        Lazy<ISideCouplingManager> sideCouplingManager,
                                        Lazy<IEventAggregator> eventAggregator,
                                        Lazy<IFittingSupport> fittingSupport,
                                        Lazy<ISelectionSupport> selectionSupport,
                                        Lazy<ISortingService> sortingService,
                                        Lazy<IProgramInfoProvider> programInfoProvider)
        : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
    {
        this.programManager = programManager;
        this.selectionSupport = selectionSupport;
        this.programInfoProvider = programInfoProvider;
        this.side = side;
    }

    public override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.Synchronous);
    }

    public override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        this.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
    }

    protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
    {
        // Drops trimmer changes while IsAvailable is false, so the base handler runs only for an
        // available control.
        if (IsAvailable)
        {
            base.OnTrimmerChanged(eventData);
        }
    }

    private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
    {
        // Has no session filter, unlike the view model's handler, so any program manager state
        // change re-initializes this instance.
        Initialize();
    }

    protected override bool IsTrimmerAvailable(Trimmer trimmer)
    {
        // Short-circuits, so the program lookups in CheckAvailability run only when the base check
        // passes.
        return base.IsTrimmerAvailable(trimmer) && CheckAvailability();
    }

    private bool CheckAvailability()
    {
        var sessionId = FittingSupport.Value.SessionId;
        var activeProgramSlot = programManager.Value.GetActiveProgram(sessionId);

        // Monaural fittings and slot P3 are excluded before any configuration lookup.
        if (selectionSupport.Value.IsMonaural || activeProgramSlot == BusinessLogic.ProgramSlot.P3)
        {
            return false;
        }

        var currentConfig = programManager.Value.GetCurrentConfiguration(sessionId);
        // Turns the active slot into an index into each side's program array.
        var currentIndex = ProgramManagerHelper.ToProgramIndex(activeProgramSlot);


        if (side.HasValue)
        {
            var currentSideData = GetSlotConfiguration(side.Value, currentIndex, currentConfig);
            // Flip gives the opposite ear; for example, side Left compares the left program with
            // the right program at the same index.
            var otherSideData = GetSlotConfiguration(side.Value.Flip(), currentIndex, currentConfig);

            return IsShadowWithManualPhoneOrAuditorium(currentSideData, otherSideData);
        }

        // With no side set, availability holds if any available side matches the shadow pattern.
        return selectionSupport.Value.AvailableSides.Any(c => IsShadowWithManualPhoneOrAuditorium(GetSlotConfiguration(c, currentIndex, currentConfig), GetSlotConfiguration(c.Flip(), currentIndex, currentConfig)));
    }

    private bool IsShadowWithManualPhoneOrAuditorium(BusinessLogic.SlotConfiguration? currentSideData, BusinessLogic.SlotConfiguration? otherSideData)
    {
        // A slot missing on either ear means not available.
        if (currentSideData == null || otherSideData == null)
        {
            return false;
        }

        // Direction matters: a manual phone on the right with a shadow on the left makes the left
        // available, but the right instance stays unavailable unless the right ear is itself a
        // shadow.
        if (programInfoProvider.Value.IsManualPhone(otherSideData.ProgramValue) ||
            programInfoProvider.Value.IsAuditoriumProgram(otherSideData.ProgramValue))
        {
            return currentSideData.ProgramValue.IsShadow;
        }

        return false;
    }

    private static BusinessLogic.SlotConfiguration? GetSlotConfiguration(StrictSide programSide, int index, Sideable<BusinessLogic.InstrumentPrograms> programs)
    {
        var programs1 = programs.Value(programSide).Programs;
        // An index at or past the array length gives null instead of throwing; for example, Length
        // 2 with index 2 returns null.
        if (programs1.Length <= index)
        {
            return null;
        }

        return programs1[index];
    }

    /// <summary>
    /// Composition calls this to create one instance per StrictSide, supplying the side constructor
    /// argument.
    /// </summary>
    [ImportingFactory]
    public delegate ShadowProgramAttenuationData Factory(StrictSide side);
}
