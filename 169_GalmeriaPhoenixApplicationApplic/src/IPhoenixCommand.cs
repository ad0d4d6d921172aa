/*
 * WPF ICommand extended with a string id and an availability check.
 */
using System.Windows.Input;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IPhoenixCommand : ICommand
    {
        string Id { get; }

        bool IsAvailable();
    }
}
