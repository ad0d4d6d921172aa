/*
 * Manages a transfer's target session: prepare it, calculate from a source session and
 * configuration files, apply to the real session, close it; TransferState tracks progress.
 */
namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public interface ITransferSettingsTargetSessionManager
  {
    string GetSessionId();

    TransferSettingsState TransferState { get; }

    void PrepareTransferSettingsTargetSession(string originalSessionId = null);

    void CloseTransferSettingsTargetSession();

    void CalculateTransferTarget(string sourceSessionId, String[] configurationFileNames);

    void ApplyTransferToRealSession();
  }
}
