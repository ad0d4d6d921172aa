/*
 * Represcribes programs for a session while keeping feedback limit restore points in step. Restore
 * points of the affected programs are removed first, the represcription runs, and the restore
 * points are set again afterwards. Derived classes supply the options through
 * GetReprescriptionOptions, and an optional allow list limits which causes are acted on. Each case
 * is represcribed only on the available sides its programs cover, or on every available side when
 * it names programs for none of them.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System;
using System.Linq;
using BusinessLogic;
using BusinessLogic.FeedbackLimitManager;
using BusinessLogic.ReprescribeManager;

public abstract class ReprescriptionHelperBase
{
    /// <summary>
    /// Null allows every cause.
    /// </summary>
    private readonly ReprescriptionCause[]? allowList;
    private readonly Lazy<IReprescribeManager> represcribeManager;
    private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
    private readonly Lazy<ISelectionSupport> selectionSupport;

    public void Represcribe(
        string sessionId,
        ReprescriptionCases caseDescription,
        bool includeBc = false,
        ReprescriptionOptions? options = null)
    {
        foreach (ReprescriptionCase singleCase in caseDescription.Represcriptions)
        {
            this.feedbackLimitManager.Value.RemoveRestorePoint(sessionId, singleCase.Programs);
        }

        // Options are computed once, after all restore points are removed, and shared by every
        // case.
        ReprescriptionOptions current = this.GetReprescriptionOptions(sessionId, includeBc, options);

        foreach (ReprescriptionCase singleCase in caseDescription.Represcriptions)
        {
            this.ReprescribeCase(sessionId, singleCase, current);
        }

        // Restore points are set again for every case, including ones the allow list skipped.
        foreach (ReprescriptionCase singleCase in caseDescription.Represcriptions)
        {
            this.feedbackLimitManager.Value.SetRestorePoint(sessionId, singleCase.Programs);
        }
    }

    /// <summary>
    /// Applies the same bracketing to an explicit slot set, without the allow list or side
    /// filtering; the per-side options go straight to the represcribe manager.
    /// </summary>
    public void ReprescribeGainForProgramSlots(
        string sessionId,
        StrictSide[] sides,
        Sideable<ProgramSlot[]> programSlots,
        Sideable<ReprescriptionOptions> options,
        bool isReprescriptionBasedOnP1)
    {
        this.feedbackLimitManager.Value.RemoveRestorePoint(sessionId, programSlots);
        this.represcribeManager.Value.ReprescribeGainForProgramSlots(sessionId, sides, programSlots, options, isReprescriptionBasedOnP1);
        this.feedbackLimitManager.Value.SetRestorePoint(sessionId, programSlots);
    }

    protected abstract ReprescriptionOptions GetReprescriptionOptions(
        string sessionId,
        bool includeBc,
        ReprescriptionOptions? options);

    protected ReprescriptionHelperBase(
        ReprescriptionCause[]? allowList,
        Lazy<IReprescribeManager> represcribeManager,
        Lazy<IFeedbackLimitManager> feedbackLimitManager,
        Lazy<ISelectionSupport> selectionSupport)
    {
        this.allowList = allowList;
        this.represcribeManager = represcribeManager;
        this.feedbackLimitManager = feedbackLimitManager;
        this.selectionSupport = selectionSupport;
    }

    private void ReprescribeCase(
        string sessionId,
        ReprescriptionCase represcriptionCase,
        ReprescriptionOptions currentOptions)
    {
        if (!this.IsReprescriptionAllowed(represcriptionCase))
        {
            return;
        }

        Sideable<ProgramSlot[]?> represcriptionCasePrograms = represcriptionCase.Programs;
        StrictSide[] availableSides = this.selectionSupport.Value.AvailableSides.ToArray();
        // Programs may be null, and then no side qualifies. Example: with Left and Right available
        // and programs only for Left, only Left is represcribed by program.
        StrictSide[] sidesToReprescribe = availableSides.Where(side => represcriptionCasePrograms?.HasSide(side) == true).ToArray();

        if (sidesToReprescribe.Any())
        {
            Sideable<ProgramSlot[]> programs = CreateProgramSlotSpecification(represcriptionCasePrograms!, sidesToReprescribe);
            this.represcribeManager.Value.ReprescribePrograms(sessionId, represcriptionCase.Cause, programs, currentOptions);
        }
        else if (availableSides.Any())
        {
            // No available side has programs in this case, so the cause is applied to all
            // available sides; with no available sides nothing happens.
            this.represcribeManager.Value.Represcribe(sessionId, represcriptionCase.Cause, availableSides, currentOptions);
        }
    }

    private bool IsReprescriptionAllowed(ReprescriptionCase singleCase)
    {
        return this.allowList is null || this.allowList.Contains(singleCase.Cause);
    }

    /// <summary>
    /// Copies the chosen sides' slot arrays into a non-nullable Sideable, skipping sides that the
    /// programs lack.
    /// </summary>
    private static Sideable<ProgramSlot[]> CreateProgramSlotSpecification(Sideable<ProgramSlot[]?> programs, StrictSide[] sides)
    {
        var programSlotsSpecification = new Sideable<ProgramSlot[]>();

        foreach (StrictSide side in sides)
        {
            if (programs.HasSide(side))
            {
                programSlotsSpecification.Assign(side, programs.Value(side)!);
            }
        }

        return programSlotsSpecification;
    }
}
