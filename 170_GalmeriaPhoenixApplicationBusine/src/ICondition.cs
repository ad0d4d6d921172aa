using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using System;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public interface ICondition
    {
        /// <summary>
        /// Initiate a condition object.
        /// </summary>
        /// <param name="fittingContext">FittingContext is used like a pointer and can be accessed from the condition object.</param>
        void Register(Func<FittingContext> fittingContext);

        /// <summary>
        /// Must be called from FittingContext.FittingSessionEnding.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Must be called from FittingContext.FittingSessionEnded exit point.
        /// </summary>
        void Lock();

        /// <summary>
        /// The counterpart of Lock, to allow the condition to be changed again.
        /// </summary>
        void Unlock();
    }
}
