/*
 * Checks whether a path exists and reads its whole text, through an interface.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IFileProvider
{
    bool Exists(string path);

    string ReadAllText(string path);
}
