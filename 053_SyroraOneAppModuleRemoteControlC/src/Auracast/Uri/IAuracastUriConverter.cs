/*
 * Turns an Auracast URI string into an AuracastSource.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri
{
    public interface IAuracastUriConverter
    {
        AuracastSource ConvertToAuracastSource(string uri);
    }
}
