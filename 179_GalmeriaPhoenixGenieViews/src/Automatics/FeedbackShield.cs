/*
 * One side's anti-feedback switch trimmer, created with a StrictSide through its factory delegate.
 * The path uses the Signal system part, that side, the current program, unit "AntiFeedback" and
 * trimmer "AntiFeedbackFMSwitch". Availability also needs the feedback measurement manager to
 * report availability for the current session. Refresh simply runs Initialize again.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Automatics;

[Export(typeof(FeedbackShield), IsSingleton = false)]
public class FeedbackShield : TrimmerBasedHierarchicalUIData
{
    /// <summary>
    /// The container supplies the constructor's other dependencies, and the caller chooses the
    /// side.
    /// </summary>
    [ImportingFactory]
    public delegate FeedbackShield Factory(StrictSide side);

    private readonly Lazy<IFeedbackMeasurementManager> feedbackManager;

    [ImportingConstructor]
    public FeedbackShield(StrictSide side, Lazy<IFeedbackMeasurementManager> feedbackManager,
        ITrimmerBasedHierarchicalUIDataSupport trimmerBasedControlSupport)
        : base(trimmerBasedControlSupport, side)
    {
        this.feedbackManager = feedbackManager;
        // The Id is set in the constructor because this class does not override Initialize.
        Id = "Automatics.FeedbackShield";
    }

    /// <summary>
    /// Refreshing repeats the full base initialization instead of a lighter update.
    /// </summary>
    public override void Refresh()
    {
        Initialize();
    }

    public override string Path => TrimmerPath.Create(SystemPart.Signal, Side, ProgramSlot.Current, UnitName,
        TrimmerName);

    protected override string SortingContext => "AntiFeedbackFMSwitch.Full";
    protected override string UnitName => "AntiFeedback";
    protected override string TrimmerName => "AntiFeedbackFMSwitch";
    protected override string UndoRedoFormatKey => "String.UndoRedo.Automatics.AntiFeedbackFMSwitch.Format(Value)";

    protected override string GetValueLabelKey(string value)
    {
        return "String.Automatics.AntiFeedbackFMSwitch." + value;
    }

    protected override string GetId(string value)
    {
        // For the value "On" this gives "AntiFeedbackFMSwitch.On", with no "Automatics." prefix.
        return TrimmerName + "." + value;
    }

    [LanguageChangeAware]
    public string SideString => Side.ToString();

    protected override bool IsTrimmerAvailable(Trimmer trimmer)
    {
        // The manager is queried before the base check and on every call, so it runs even when the
        // base result is false.
        var isAvailable =
            feedbackManager.Value.IsAvailable(((IProvideFittingSession)FittingSupport.Value).SessionId);

        return base.IsTrimmerAvailable(trimmer) && isAvailable;
    }
}
