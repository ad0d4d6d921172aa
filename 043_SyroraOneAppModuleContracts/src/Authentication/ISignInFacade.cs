namespace Syrora.OneApp.Module.Contracts.Authentication;

/// <summary>
/// Starts sign-in; the callback runs when the sign-in screen closes.
/// </summary>
public interface ISignInFacade : IModuleFacade<SignInCallback>
{
}
