namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Exports an implementation of the <see cref="ICommandCatalog"/> interface.
    /// </summary>
    [Export(typeof(ICommandCatalog), IsSingleton = true)]
    public sealed class CommandCatalog : ICommandCatalog, ILoggable
    {
        private readonly Lazy<ILogging<CommandCatalog>> logging;

        /// <summary>
        /// Stores the commands with ID as key and an instance of a class implementing <see cref="IPhoenixCommand"/> as value.
        /// </summary>
        private readonly ConcurrentDictionary<string, IPhoenixCommand> commands = new ConcurrentDictionary<string, IPhoenixCommand>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandCatalog"/> class.
        /// </summary>
        /// <param name="logging">
        /// Imports a <see cref="Lazy{T}"/> to avoid loading the assembly "Galmeria.Phoenix.ApplicationService.LoggingService"
        /// if the log is not used.
        /// </param>
        [ImportingConstructor]
        public CommandCatalog([Instance(IsOptional = true)] Lazy<ILogging<CommandCatalog>> logging = null)
        {
            this.logging = logging;
        }

        /// <summary>
        /// Null when no logging was composed; the Log() calls below are expected to cope with that.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        internal string[] GetRegisteredCommands()
        {
            return this.commands.Keys.ToArray();
        }

        /// <inheritdoc/>
        public IPhoenixCommand GetCommand(string commandId)
        {
            // Null or empty IDs are never looked up, because the dictionary throws on a null key;
            // they fall through to the not-found log.
            if (!string.IsNullOrEmpty(commandId))
            {
                if (this.commands.TryGetValue(commandId, out IPhoenixCommand command))
                {
                    return command;
                }
            }

            if (this.Log().IsInfoEnabled)
            {
                this.Log().Info("There is no command with ID '" + commandId + "'" + GetSignificantStackTrace());
            }

            return null;
        }

        /// <inheritdoc/>
        public bool TryGetCommand(string commandId, out IPhoenixCommand command)
        {
            // Unlike GetCommand, a miss here is silent, so callers that probe for optional
            // commands do not fill the log.
            if (!string.IsNullOrEmpty(commandId))
            {
                return this.commands.TryGetValue(commandId, out command);
            }

            command = null;
            return false;
        }

        /// <inheritdoc/>
        public void RegisterCommand(IPhoenixCommand command)
        {
            // A later registration with the same ID replaces the earlier one. The reference check
            // only fails when another thread replaced the entry in between, and then the error is
            // logged.
            if (!string.IsNullOrEmpty(command?.Id)
                && ReferenceEquals(this.commands.AddOrUpdate(command.Id, command, (key, existing) => command), command))
            {
                return;
            }

            if (this.Log().IsErrorEnabled)
            {
                this.Log().Error("Unable to add or update command with ID '" + command?.Id + "'" + GetSignificantStackTrace());
            }
        }

        /// <inheritdoc/>
        public void UnregisterCommand(IPhoenixCommand command)
        {
            // The entry is removed only when it still holds this command, so a different command
            // with the same ID stays registered and the error is logged.
            if (!string.IsNullOrEmpty(command?.Id)
                && ((ICollection<KeyValuePair<string, IPhoenixCommand>>)this.commands).Remove(
                    new KeyValuePair<string, IPhoenixCommand>(command.Id, command)))
            {
                return;
            }

            if (this.Log().IsErrorEnabled)
            {
                this.Log().Error("Unable to remove command with ID '" + command?.Id + "'" + GetSignificantStackTrace());
            }
        }

        /// <summary>
        /// Skips the first line, which is the Environment.StackTrace frame itself, and keeps the
        /// next nine. With the split limited to 11 parts, everything past the tenth line stays in
        /// the last part and is never printed.
        /// </summary>
        private static string GetSignificantStackTrace()
        {
            string fullStackTrace = Environment.StackTrace;
            string[] split = fullStackTrace.Split(new[] { Environment.NewLine }, 11, StringSplitOptions.None);
            // Traces shorter than ten lines are returned whole, including the first frame.
            if (split.Length >= 10)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int i = 1; i < 10; i++)
                {
                    builder.AppendLine(split[i]);
                }

                builder.Append("   ...");
                return builder.ToString();
            }

            return fullStackTrace;
        }
    }
}
