/*
 * Registry of IPhoenixCommand objects looked up by id string, with a plain lookup, a try-style
 * lookup, registration and removal.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ICommandCatalog
    {
        IPhoenixCommand GetCommand(string commandId);
        bool TryGetCommand(string commandId, out IPhoenixCommand command);
        void RegisterCommand(IPhoenixCommand command);
        void UnregisterCommand(IPhoenixCommand command);
    }
}
