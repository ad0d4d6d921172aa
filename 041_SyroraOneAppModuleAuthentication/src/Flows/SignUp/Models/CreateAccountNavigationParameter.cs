/*
 * Carries the sign-up flow's starting data: the email, check type and result callback go to the
 * base class, and this type adds the social provider and a completion handler.
 */
using System;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Contracts;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;

public class CreateAccountNavigationParameter : AuthenticationNavigationParameterBase
{
    /// <summary>
    /// SocialMediaType defaults to None, which makes CreateAccountFlow sign up by email rather than
    /// through a social provider.
    /// </summary>
    public CreateAccountNavigationParameter(
        string email,
        CheckEmailType type,
        SocialMediaType socialMediaType = SocialMediaType.None,
        CompletionHandler? flowCompletionHandler = null,
        Action<CreateAccountFlowResult>? onFlowResult = null) : base(email, type, onFlowResult)
    {
        SocialMediaType = socialMediaType;
        FlowSuccessfullySignedInHandler = flowCompletionHandler;
    }

    public SocialMediaType SocialMediaType { get; }
    public CompletionHandler? FlowSuccessfullySignedInHandler { get; }
}
