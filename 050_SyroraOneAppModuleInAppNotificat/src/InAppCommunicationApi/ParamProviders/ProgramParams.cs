/*
 * Read-only struct holding the program-derived values: the TVA flag and the generic and TSG
 * program counts, which are -1 when no instrument is connected.
 */
namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.ParamProviders;

public struct ProgramParams(bool hasTva, int numberOfGenericPrograms, int numberOfTsgPrograms)
{
    public bool HasTva { get; } = hasTva;
    public int NumberOfGenericPrograms { get; } = numberOfGenericPrograms;
    public int NumberOfTsgPrograms { get; } = numberOfTsgPrograms;
}
