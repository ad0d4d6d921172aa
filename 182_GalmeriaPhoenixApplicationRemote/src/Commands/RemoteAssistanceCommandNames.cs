/*
 * String constants naming the remote assistance commands, so every reference to a command uses one
 * shared value.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Commands;

public static class RemoteAssistanceCommandNames
{
    /// <summary>
    /// These nameof values equal the identifiers themselves, for example "ConfirmUpload", with no
    /// "RemoteAssistance." prefix like the constants from UploadSettings on; renaming one of these
    /// identifiers therefore changes its command name.
    /// </summary>
    public const string CheckRemoteAssistanceUploadState = nameof(CheckRemoteAssistanceUploadState);
    public const string CheckRemoteAssistanceUploadStateBeforeInSitu = nameof(CheckRemoteAssistanceUploadStateBeforeInSitu);
    public const string ClearRemoteAssistanceFinalizationState = nameof(ClearRemoteAssistanceFinalizationState);
    public const string ConfirmUpload = nameof(ConfirmUpload);
    public const string UploadSettings = "RemoteAssistance.UploadSettings";
    public const string ForceUploadSettings = "RemoteAssistance.ForceUploadSettings";
    public const string Connect = "RemoteAssistance.Connect";
    public const string Detect = "RemoteAssistance.Detect";
    public const string CleanUploadConfirmationDialogState = "RemoteAssistance.CleanUploadConfirmationDialogState";
}
