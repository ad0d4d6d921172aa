namespace Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Models;

/// <summary>
/// What a delete account screen hands to the flow: go on, or cancelled.
/// </summary>
public sealed record DeleteAccountNavigationParameter(bool IsCancelled);
