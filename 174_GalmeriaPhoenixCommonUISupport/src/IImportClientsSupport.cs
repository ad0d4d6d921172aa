/*
 * Shows an open-file dialog for importing clients and returns the chosen path as a string.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IImportClientsSupport
{
    string ShowOpenFileDialog();
}
