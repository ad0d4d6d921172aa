namespace Syrora.OneApp.Lib.User.Contracts.Consent;

public static class ConsentStatusExtensions
{
    /// <summary>
    /// Granted is true, Rejected or Withdrawn is false; any status without a decision is null.
    /// </summary>
    public static bool? ToNullableBool(this ConsentStatus status) => status switch
    {
        ConsentStatus.Granted => true,
        ConsentStatus.Rejected or ConsentStatus.Withdrawn => false,
        _ => null
    };
}
