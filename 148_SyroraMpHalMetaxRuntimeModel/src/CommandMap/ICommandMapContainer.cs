using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    /// <summary>
    /// Describes the API for accessing the command map aggregate repository.
    /// </summary>
    internal interface ICommandMapContainer
    {
        /// <summary>
        /// Returns all command definitions available from the last CM.
        /// </summary>
        IEnumerable<CommandDefinition> Commands { get; }

        /// <summary>
        /// The Try form returns false for an unknown name. The plain form gives no such result.
        /// </summary>
        CommandDefinition SelectCommandDefinition(string name);
        bool TrySelectCommandDefinition(string name, out CommandDefinition commandDefinition);
        bool HasCommand(string name);

        /// <summary>
        /// Events are looked up by name, just as commands are.
        /// </summary>
        IEnumerable<EventDefinition> Events { get; }
        EventDefinition SelectEventDefinition(string name);
        bool TrySelectEventDefinition(string name, out EventDefinition definition);
    }
}
