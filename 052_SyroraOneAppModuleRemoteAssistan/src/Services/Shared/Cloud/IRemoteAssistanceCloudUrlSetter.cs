/*
 * Declares a write-only setter for the remote assistance cloud URL string.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

public interface IRemoteAssistanceCloudUrlSetter
{
    string RaCloudUrl { set; }
}
