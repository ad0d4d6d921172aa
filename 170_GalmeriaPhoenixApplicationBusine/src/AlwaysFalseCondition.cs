using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  /// <summary>
  /// This condition always returns false.
  /// </summary>
  [Export(typeof(ICondition), IsSingleton = true)]
  internal sealed class AlwaysFalseCondition : ConditionBase {
    /// <summary>
    /// Needs only ConditionSupport for the base class, since the value never changes.
    /// </summary>
    [ImportingConstructor]
    public AlwaysFalseCondition(ConditionSupport conditionSupport) : base(conditionSupport) {
      /* Empty constructor, but not removed because this condition is an example of
       * how to wire up an instance of a condition. */
    }

    /// <summary>
    /// Provides a unique Id of this condition.
    /// </summary>
    public override string Id => "AlwaysFalse";

    /// <summary>
    /// Returns false in all contexts.
    /// </summary>
    protected override bool IsTrue(object payload) => false;

    /// <summary>
    /// No explicit triggers, but triggering continues to be handled by the base class, and since the condition is always fixed, the condition is evaluated at instantiation.
    /// </summary>
    protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext) {
      /* No need to register any invalidators/triggers
       * on these events, since this condition will not
       * change value, regardless of the game being play. */
    }
  }
}
