/*
 * Asks for one file name or several, given a dialog title and a filter string.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IOpenFileService
{
    string GetFileName(string title, string filter);

    string[] GetFileNames(string title, string filter);
}
