namespace Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

/// <summary>
/// Shows the error popup; the completion handler hears when the user closes it.
/// </summary>
public interface ISomethingWentWrongPopupFacade
{
  Task Start(CompletionHandler completionHandler = null);
}
