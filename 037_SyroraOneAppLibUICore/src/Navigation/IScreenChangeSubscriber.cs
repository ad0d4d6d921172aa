/*
 * Contract for receiving the type of the newly shown screen.
 */
namespace Syrora.OneApp.Lib.UI.Core.Navigation;

public interface IScreenChangeSubscriber
{
    Task UpdateAsync(Type screenType);
}
