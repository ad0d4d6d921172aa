/*
 * A local-storage link that answers only ILocalSettingConsentDefinition consents through the
 * shared repository logic and forwards all other consents to nextStorage.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Storage;

internal sealed class ConsentStorageLocalSetting : ConsentStorageLocalBase<ILocalSettingConsentDefinition>
{
    public ConsentStorageLocalSetting(
        IRepository<ConsentStatusStoreable> repository,
        IConsentStorage nextStorage)
        : base(repository, nextStorage)
    { }
}
