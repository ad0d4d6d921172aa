/*
 * Opens a file, as HTML or in general, and reports the outcome as a LaunchResult.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IDocumentLauncher
{
    LaunchResult LaunchHtml(string fileName);

    LaunchResult Launch(string fileName);
}
