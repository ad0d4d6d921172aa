/*
 * Builds command and event objects from an XML contract. The constructor passes the XDocument to
 * CommandMapLoader once and keeps the resulting container. It then prebuilds one command wrapper
 * per command definition in Commands, and one event per event definition in Events, keyed by event
 * code. The Create and TryCreate methods look up a single definition by name in that same
 * container and return a new wrapper on every call, so those instances are separate from the ones
 * held in Commands. Whether an unknown name throws or yields false depends on the container's
 * Select and TrySelect methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    public class HICommandEventFactory : IHICommandEventFactory
    {
        private readonly ICommandMapContainer commandMapContainer;

        /// <inheritdoc/>
        public HICommandEventFactory(XDocument commandEventContract)
        {
            commandMapContainer = CommandMapLoader.Load(commandEventContract);

            Commands = new List<IHICommand>();
            foreach (var commandDefinition in commandMapContainer.Commands)
            {
                Commands.Add(new InternalHICommand(commandDefinition));
            }

            // ToDictionary throws ArgumentException when two event definitions share an event
            // code, so construction fails for such a contract.
            Events = commandMapContainer.Events
                .Select(e => (IHIEvent)new InternalHIEvent(e))
                .ToDictionary(e => e.EventCode, e => e);
        }

        /// <inheritdoc/>
        public IList<IHICommand> Commands { get; }

        /// <inheritdoc/>
        public IDictionary<byte, IHIEvent> Events { get; }

        /// <inheritdoc/>
        public IHICommand CreateCommand(string name)
        {
            var definition = commandMapContainer.SelectCommandDefinition(name);

            // Each call returns a new command with its own freshly seeded input values, separate
            // from the Commands list entries.
            return new InternalHICommand(definition);
        }

        /// <inheritdoc/>
        public bool TryCreateCommand(string name, out IHICommand command)
        {
            if (commandMapContainer.TrySelectCommandDefinition(name, out var commandDefinition))
            {
                command = new InternalHICommand(commandDefinition);
                return true;
            }

            command = null;
            return false;
        }

        /// <inheritdoc/>
        public IHIEvent CreateEvent(string name)
        {
            var definition = commandMapContainer.SelectEventDefinition(name);

            return new InternalHIEvent(definition);
        }

        /// <inheritdoc/>
        public bool TryCreateEvent(string name, out IHIEvent hiEvent)
        {
            if (commandMapContainer.TrySelectEventDefinition(name, out var definition))
            {
                hiEvent = new InternalHIEvent(definition);                
                return true;
            }

            hiEvent = null;
            return false;
        }

        /// <inheritdoc/>
        public bool HasCommand(string name)
        {
            return commandMapContainer.HasCommand(name);
        }
    }
}
