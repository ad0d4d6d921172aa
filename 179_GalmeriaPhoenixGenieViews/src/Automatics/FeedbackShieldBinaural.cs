/*
 * Combines a left and a right FeedbackShield into one binaural automatics control. Both sides are
 * created through the factory while the base constructor runs. The label and description are
 * resolved from string keys each time they are read. The description depends on the
 * "IsThreeStateFeedbackShield" condition. Initialize runs the base initialization, then raises
 * change notifications so bound views update.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Automatics;

[Export(typeof(FeedbackShieldBinaural), IsSingleton = false)]
public class FeedbackShieldBinaural : SideableTrimmerBasedHierarchicalUIData, IAutomaticsControl
{
    [ImportingFactory]
    public delegate FeedbackShieldBinaural Factory();

    private readonly Lazy<IPhoenixStringResolver> stringResolver;
    private readonly Lazy<IConditionCatalog> conditionCatalog;

    [ImportingConstructor]
    public FeedbackShieldBinaural(Lazy<IPhoenixStringResolver> stringResolver,
        Lazy<IConditionCatalog> conditionCatalog, FeedbackShield.Factory feedbackShieldFactory)
        : base(feedbackShieldFactory(StrictSide.Left), feedbackShieldFactory(StrictSide.Right))
    {
        this.stringResolver = stringResolver;
        this.conditionCatalog = conditionCatalog;
    }

    public override void Initialize()
    {
        base.Initialize();
        Refresh();
    }

    public override string GraphicKey => "Automatics.AntiFeedbackFMSwitch";

    public override string Description
    {
        get
        {
            // The condition is looked up by name and invoked with a null argument on every read,
            // so the text can change between reads.
            bool isThreeState = conditionCatalog.Value.GetCondition("IsThreeStateFeedbackShield")(null);
            return isThreeState
                ? stringResolver.Value.GetString("String.Automatics.FeedbackShield.Description.ThreeState")
                : stringResolver.Value.GetString("String.Automatics.FeedbackShield.Description");
        }
    }

    public override string Label => stringResolver.Value.GetString("String.Automatics.FeedbackShield.Label");

    /// <summary>
    /// A side that is null counts as unavailable, so this is false only when neither side is
    /// available.
    /// </summary>
    public bool IsAvailable => (Left?.IsAvailable ?? false) || (Right?.IsAvailable ?? false);

    /// <summary>
    /// Notifies for the label, the side presence flags and the combined availability after
    /// initialization.
    /// </summary>
    private void Refresh()
    {
        RaisePropertyChanged(nameof(Label));
        RaisePropertyChanged(nameof(HasLeft));
        RaisePropertyChanged(nameof(HasRight));
        RaisePropertyChanged(nameof(IsAvailable));
    }
}
