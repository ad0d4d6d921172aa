/*
 * Indexes command and event definitions by their full names and answers lookups against those two
 * maps. The constructor replaces both empty field dictionaries with ones built from the given
 * sequences, and the Commands and Events properties expose their values. The Select methods fail
 * loudly on an unknown name, while the Try and Has methods report absence through their return
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class CommandMapContainer : ICommandMapContainer
    {
        private readonly IDictionary<string, CommandDefinition> commandDefinitions = new Dictionary<string, CommandDefinition>();
        private readonly IDictionary<string, EventDefinition> eventDefinitions = new Dictionary<string, EventDefinition>();

        public IEnumerable<CommandDefinition> Commands => commandDefinitions.Values;

        public IEnumerable<EventDefinition> Events => eventDefinitions.Values;

        /// <summary>
        /// ToDictionary throws on a duplicate or null Name, so each name must be unique within the
        /// commands and within the events. A command and an event may share a name because they
        /// live in separate maps.
        /// </summary>
        public CommandMapContainer(IEnumerable<CommandDefinition> commandDefinitions, IEnumerable<EventDefinition> eventDefinitions)
        {
            this.commandDefinitions = commandDefinitions.ToDictionary(c => c.Name, c => c);
            this.eventDefinitions = eventDefinitions.ToDictionary(c => c.Name, c => c);
        }

        /// <summary>
        /// A null name throws ArgumentNullException, and an unknown name throws ArgumentException
        /// carrying that name. Callers that can tolerate a missing command should use
        /// TrySelectCommandDefinition or HasCommand instead.
        /// </summary>
        public CommandDefinition SelectCommandDefinition(string name)
        {
            ArgumentNullException.ThrowIfNull(name);
            if (!commandDefinitions.TryGetValue(name, out var result))
            {
                throw new ArgumentException("The command does not exists: " + name, nameof(name));
            }

            return result;
        }

        /// <summary>
        /// An unknown name gives false and a null definition. A null name is not checked here, so
        /// the Dictionary itself throws ArgumentNullException.
        /// </summary>
        public bool TrySelectCommandDefinition(string name, out CommandDefinition commandDefinition)
        {
            return commandDefinitions.TryGetValue(name, out commandDefinition);
        }

        public bool HasCommand(string name)
        {
            return commandDefinitions.ContainsKey(name);
        }

        public EventDefinition SelectEventDefinition(string name)
        {
            ArgumentNullException.ThrowIfNull(name);
            if (!eventDefinitions.TryGetValue(name, out var result))
            {
                throw new ArgumentException("The event does not exists: " + name, nameof(name));
            }

            return result;
        }

        public bool TrySelectEventDefinition(string name, out EventDefinition definition)
        {
            return eventDefinitions.TryGetValue(name, out definition);
        }
    }
}
