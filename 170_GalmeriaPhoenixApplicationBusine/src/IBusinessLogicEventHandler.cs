/*
 * Declares an internal hook that is handed a fitting-context factory when it is initialized.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    internal interface IBusinessLogicEventHandler
    {
        void Initialize(Func<FittingContext> fittingContext);
    }
}
