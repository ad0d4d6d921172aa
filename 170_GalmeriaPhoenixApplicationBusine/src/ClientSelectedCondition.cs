/*
 * Reports whether a client is selected, judged by a non-null ClientId in the fitting context.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class ClientSelectedCondition : ConditionBase
{
    [ImportingConstructor]
    public ClientSelectedCondition(ConditionSupport conditionSupport)
        : base(conditionSupport)
    {
    }

    public override string Id
    {
        get { return "ClientSelected"; }
    }

    protected override bool IsTrue(object payload)
    {
        // An empty string still counts as selected.
        return Context().ClientId != null;
    }

    /// <summary>
    /// No events are registered, so a cached value stays until Invalidate is called or the last
    /// Unlock clears the cache.
    /// </summary>
    protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
    {
    }
}
