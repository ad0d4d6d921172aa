using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Storage;

/// <summary>
/// Local link that keeps one row per ConsentId holding a status code and the consent version it was
/// given for.
/// </summary>
internal abstract class ConsentStorageLocalBase<T> : ConsentStorageLinkBase<T>
    where T : IConsentDefinition
{
    private IRepository<ConsentStatusStoreable> repository;
    /// <summary>
    /// These codes are persisted. Changing them makes rows already stored read back as NotShowed.
    /// </summary>
    private const string StoredValueGranted = "G";
    private const string StoredValueWithdrawn = "W";
    private const string StoredValueRejected = "R";

    // Because using local storage for ConsentStatus, it is needed
    // to implement a "Repository" for that purpouse, so that this
    // storage consern on its methods, hiding in the
    // repository.GetAsync() e PutAsync() implementations
    // what is the key and The a value, withou other complex couplings.
    // Sidenote: We could implement the Repository here,
    // but i keep Repository in a Storage area by Organization design.
    protected ConsentStorageLocalBase(
        IRepository<ConsentStatusStoreable> repository,
        IConsentStorage nextStorage)
        : base(nextStorage) =>
        this.repository = repository;

    protected override async Task<ConsentStatus> OnIsGrantedAsync(T consent)
    {
        // A missing row gives null, and every comparison below is then false, so the result is
        // NotShowed.
        var consentStored = await repository.GetAsync(consent.ConsentId);

        // A stored status counts only for the same ConsentVersion. A row saved for an older
        // version reads as NotShowed, so the consent is treated as never shown after a version
        // change.
        return
            consentStored?.Status == StoredValueGranted
            && consentStored?.Version == consent.ConsentVersion
            ? ConsentStatus.Granted :
            consentStored?.Status == StoredValueWithdrawn
            && consentStored?.Version == consent.ConsentVersion
            ? ConsentStatus.Withdrawn :
            consentStored?.Status == StoredValueRejected
            && consentStored?.Version == consent.ConsentVersion
            ? ConsentStatus.Rejected
            : ConsentStatus.NotShowed;
    }

    protected override async Task<ConsentStatus> OnGrantAsync(T consent)
    {
        await SetStatusAsync(consent, StoredValueGranted);

        return ConsentStatus.Granted;
    }

    protected override async Task<ConsentStatus> OnWithdrawAsync(T consent)
    {
        await SetStatusAsync(consent, StoredValueWithdrawn);

        return ConsentStatus.Withdrawn;
    }

    protected override async Task<ConsentStatus> OnRejectedAsync(T consent)
    {
        await SetStatusAsync(consent, StoredValueRejected);

        return ConsentStatus.Rejected;
    }

    /// <summary>
    /// Put overwrites by ConsentId and stamps the current version. The next read for that version
    /// then returns the status written here.
    /// </summary>
    private Task SetStatusAsync(T consent, string status)
    {
        return repository.PutAsync(new ConsentStatusStoreable(consent.ConsentId, status, consent.ConsentVersion));
    }
}
