/*
 * Implements IUser with a single optional, settable Name.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class UserDto : IUser
{
    public string? Name { get; set; }
}
