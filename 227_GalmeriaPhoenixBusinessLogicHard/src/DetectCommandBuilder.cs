/*
 * Collects detect operations, each keyed by a caller-chosen integer token, and checks them against
 * the injected detect catalog before turning them into an array of DetectCommand objects. Callers
 * add a command first and then its parameters under the same token. Build returns everything
 * pending and empties the builder for the next batch, and each builder instance holds its own
 * pending set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Not a singleton: each importer gets its own pending command set, so builders do not mix their commands.
    /// </summary>
    [Export(typeof(IDetectCommandBuilder), IsSingleton = false)]
    public class DetectCommandBuilder : IDetectCommandBuilder
    {        
        private readonly DetectCatalog detectCatalog;
        /// <summary>
        /// Maps each token to its operation name and parameter values, and is replaced with a fresh
        /// dictionary after each Build.
        /// </summary>
        private IDictionary<int, (string commandName, Dictionary<string, object> parameters)> commands =
            new Dictionary<int, (string commandName, Dictionary<string, object> parameters)>();
        
        [ImportingConstructor]
        public DetectCommandBuilder(DetectCatalog detectCatalog)
        {
            this.detectCatalog = detectCatalog;
        }

        public IDetectCommandBuilder AddCommand(string name, int commandToken)
        {
            if (detectCatalog.Operations.All(op => op.Name != name))
            {
                throw new ArgumentException("Operation name is not present in detect catalog.");
            }

            // Reusing a token replaces the earlier command and drops its parameters, so adding "A"
            // and then "B" under token 1 leaves only "B".
            commands[commandToken] = (name, new Dictionary<string, object>());
            return this;
        }
        
        public IDetectCommandBuilder AddParameter(int commandToken, string name, object value)
        {
            if (!commands.TryGetValue(commandToken, out var command))
            {
                throw new ArgumentException($"Command token: {commandToken} is not defined.");
            }
            
            var (commandName, parameters) = command;            

            // First finds a match because AddCommand only stores names that were in the catalog
            // when the command was added.
            if (detectCatalog.Operations.First(op => op.Name == commandName).InputParameters.All(p => p.Key != name))
            {
                throw new ArgumentException("Operation parameter name is not present in detect catalog.");
            }

            // Adding the same parameter twice to one command throws, because Dictionary.Add
            // rejects duplicate keys.
            parameters.Add(name, value);
            return this;
        }

        public DetectCommand[] Build()
        {
            // Commands come out in the dictionary's enumeration order, which is not promised to
            // match token order.
            var detectCommands =
                commands.Values.Select(command => new DetectCommand
                        { Name = command.commandName, Input = command.parameters })
                    .ToArray();
            
            // Replacing the dictionary makes the next Build start empty instead of repeating these
            // commands.
            commands = new Dictionary<int, (string commandName, Dictionary<string, object> parameters)>();
            return detectCommands;
        }
    }
}
