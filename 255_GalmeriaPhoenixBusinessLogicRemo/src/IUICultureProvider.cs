/*
 * Supplies the UI culture's name as a string.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    public interface IUICultureProvider
    {
        string Name { get; }
    }
}
