/*
 * Reports whether any item can be upgraded, and receives notice when the dialog host closes.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IFirmwareUpgradeViewModel
{
    bool HasUpdateableItem { get; }
    void OnDialogHostClosed();
}
