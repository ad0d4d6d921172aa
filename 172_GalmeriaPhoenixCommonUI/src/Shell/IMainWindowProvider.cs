/*
 * Exposes one IPhoenixWindow through a read-only MainWindow property.
 */
namespace Galmeria.Phoenix.CommonUI.Shell;

public interface IMainWindowProvider
{
    IPhoenixWindow MainWindow { get; }
}
