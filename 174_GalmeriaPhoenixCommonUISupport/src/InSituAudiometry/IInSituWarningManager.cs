/*
 * Shows an in-situ warning when needed, with or without a given side, and closes it.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

public interface IInSituWarningManager
{
  void ShowWarningIfNecessary();
  void ShowWarningIfNecessary(StrictSide side);
  void CloseWarning();
}
