namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings;

/// <summary>
/// Informs what programs were not transferred
/// </summary>
public interface INotTransferredProgramsProvider
{
  /// <summary>
  /// Lists not transferred program from source session to target session
  /// </summary>
  string GetNonTransferredPrograms(string sourceSessionId, string targetSessionId, string suffixKey);
}
