/*
 * Holds the process key, the string "RemoteVisit" produced by nameof.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Models;

internal static class RemoteVisitProcessKey
{
    public const string Key = nameof(RemoteVisit);
}
