/*
 * The codes start at 1, so default(AuracastErrorCode), which is 0, matches no named member.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

public enum AuracastErrorCode
{
    Invalid_LTV_Sequence = 1,
    Source_Sync_Failed_Timeout = 2,
    Scanning_Not_Allowed_While_Streaming = 3,
    AuracastUnknownError = 4
}
