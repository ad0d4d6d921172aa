/*
 * Presents binaural noise management for the current program and hides it while the active program
 * on either ear is a manual phone program. The trimmer path is Global, ProgramSlot.Current, unit
 * "BinauralProcessing" and trimmer "BinauralNoiseManagement". Availability is the base check
 * combined with IsPhoneProgram. IsPhoneProgram maps the active slot to an index, takes each side's
 * program at that index from the current configuration, and asks the lazily resolved program info
 * provider whether that program is a manual phone program.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Automatics;

[Export(typeof(BinauralNoiseManagement), IsSingleton = false)]
public class BinauralNoiseManagement : TrimmerBasedHierarchicalUIData, IAutomaticsControl
{
    [ImportingFactory]
    public delegate BinauralNoiseManagement Factory();

    /// <summary>
    /// Resolved only on the first IsPhoneProgram call that finds a program on some side.
    /// </summary>
    private readonly Lazy<IProgramInfoProvider> programInfoProvider;

    [ImportingConstructor]
    public BinauralNoiseManagement(ITrimmerBasedHierarchicalUIDataSupport trimmerBasedControlSupport,
        Lazy<IProgramInfoProvider> programInfoProvider)
        : base(trimmerBasedControlSupport)
    {
        this.programInfoProvider = programInfoProvider;
    }

    public override void Initialize()
    {
        base.Initialize();
        Id = "Automatics.BinauralNoiseManagement";
        LabelKey = "String.Automatics.BinauralNoiseManagement.Label";
        DescriptionKey = "String.Automatics.BinauralNoiseManagement.Description";
    }

    public override string Path => TrimmerPath.CreateBinaural(SystemPart.Global, ProgramSlot.Current, UnitName,
        TrimmerName);

    protected override string SortingContext => "Automatics.BinauralNoiseManagement";
    protected override string CollectionGraphicKey => "Automatics.BinauralNoiseManagement";
    protected override string UnitName => "BinauralProcessing";
    protected override string TrimmerName => "BinauralNoiseManagement";
    protected override string UndoRedoFormatKey => "String.UndoRedo.Automatics.BinauralNoiseManagement.Format(Value)";

    protected override string GetValueLabelKey(string value)
    {
        return "String.Automatics.BinauralNoiseManagement." + value;
    }

    protected override string GetId(string value)
    {
        return "Automatics.BinauralNoiseManagement." + value;
    }

    /// <summary>
    /// Only availability is gated here; the enabled state is left to the base class.
    /// </summary>
    protected override bool IsTrimmerAvailable(Trimmer trimmer)
    {
        return base.IsTrimmerAvailable(trimmer) && !IsPhoneProgram();
    }

    private bool IsPhoneProgram()
    {
        var sessionId = ((IProvideFittingSession)FittingSupport.Value).SessionId;
        // The active slot becomes an index into each side's Programs array.
        var programIndex = ProgramManagerHelper.ToProgramIndex(ProgramManager.Value.GetActiveProgram(sessionId));
        var instrumentPrograms = ProgramManager.Value.GetCurrentConfiguration(sessionId);
        // When Left is null, the lifted comparison of a null int? with programIndex is false, so
        // leftProgram becomes null instead of throwing. For example, with index 2, a left side
        // holding three programs yields Programs[2], while a side holding two yields null.
        var leftProgram = instrumentPrograms.Left?.Programs.Length > programIndex
            ? instrumentPrograms.Left.Programs[programIndex]
            : null;
        var rightProgram = instrumentPrograms.Right?.Programs.Length > programIndex
            ? instrumentPrograms.Right.Programs[programIndex]
            : null;
        // && binds tighter than ||, so each side counts only when its program exists. The right
        // side is still checked when the left side has no program.
        return leftProgram is not null && programInfoProvider.Value.IsManualPhone(leftProgram.ProgramValue) ||
               rightProgram is not null && programInfoProvider.Value.IsManualPhone(rightProgram.ProgramValue);
    }
}
