namespace Syrora.OneApp.Module.Contracts.Authentication;

/// <summary>
/// Starts account creation; the callback runs when the sign-up screen closes.
/// </summary>
public interface ISignUpFacade : IModuleFacade<SignUpCallback>
{
}
