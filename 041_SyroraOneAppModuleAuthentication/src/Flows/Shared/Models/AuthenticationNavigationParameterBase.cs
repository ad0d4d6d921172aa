/*
 * Carries an email, a CheckEmailType and a result callback between authentication screens;
 * subclasses forward to this constructor.
 */
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using System;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;

public abstract class AuthenticationNavigationParameterBase
{
    protected AuthenticationNavigationParameterBase(string email, CheckEmailType type,
        Action<CreateAccountFlowResult>? onFlowResult = null)
    {
        Email = email;
        Type = type;
        // A null callback becomes a no-op, so OnFlowResult can be invoked without a null check.
        OnFlowResult = onFlowResult ?? (_ => { });
    }

    public string Email { get; }

    public CheckEmailType Type { get; }

    public Action<CreateAccountFlowResult> OnFlowResult { get; }
}
