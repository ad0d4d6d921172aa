/*
 * Parameter that CheckEmailViewModel receives and sends back to GoNextAsync; it adds nothing to
 * the base's email, type and callback.
 */
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using System;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;

public class CheckEmailNavigationParameter : AuthenticationNavigationParameterBase
{
    public CheckEmailNavigationParameter(string email, CheckEmailType type, Action<CreateAccountFlowResult>? onFlowResult = null)
        : base(email, type, onFlowResult)
    {
    }
}
