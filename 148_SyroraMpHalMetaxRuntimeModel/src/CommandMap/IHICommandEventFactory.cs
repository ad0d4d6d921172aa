/*
 * Declares a factory that creates commands and events by name, with Try variants reporting success
 * as a bool, and exposes events keyed by a byte.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    using System.Collections.Generic;

    public interface IHICommandEventFactory
    {
		IList<IHICommand> Commands { get; }
		IHICommand CreateCommand(string name);
		bool TryCreateCommand(string name, out IHICommand command);
		IDictionary<byte, IHIEvent> Events { get; }
		IHIEvent CreateEvent(string name);
        bool TryCreateEvent(string name, out IHIEvent hiEvent);
        bool HasCommand(string name);
    }
}
