/*
 * Supplies two fixed subscription commands whose definitions are built in code, not read from XML,
 * and both use the codec "CUSTOM". Each create call wraps the stored definition in a new
 * InternalHICommand. Events are not supported, and both event methods throw NotSupportedException.
 * The Commands list and Events dictionary start empty, and this class never adds to them.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap;

public class CustomHICommandEventFactory : IHICommandEventFactory
{
    private const string Codec = "CUSTOM";

    /// <summary>
    /// Each key repeats its definition's Name. The two definitions differ only in operation code, 2
    /// for subscribe and 3 for unsubscribe. Both take an int array "event_info" as input and return
    /// an int "index_first_error". No Index is set on these parameters, unlike those built by
    /// CommandMapLoader.
    /// </summary>
    private readonly Dictionary<string, CommandDefinition> commandDefinitions = new()
    {
        ["subscription_service.subscribe"] = new()
            {
                Name = "subscription_service.subscribe",
                OperationCode = 2,
                Parameters = new ParameterSpecification(
                    new[]
                    {
                        new ParameterDefinition
                        {
                            Name = "event_info",
                            ParameterType = "input",
                            ValueType = typeof(int[]),
                        },
                        new ParameterDefinition
                        {
                            Name = "index_first_error",
                            ParameterType = "output",
                            ValueType = typeof(int),
                        },
                    }),
                Codec = Codec
            },
        ["subscription_service.unsubscribe"] = new()
            {
                Name = "subscription_service.unsubscribe",
                OperationCode = 3,
                Parameters = new ParameterSpecification(
                    new[]
                    {
                        new ParameterDefinition
                        {
                            Name = "event_info",
                            ParameterType = "input",
                            ValueType = typeof(int[]),
                        },
                        new ParameterDefinition
                        {
                            Name = "index_first_error",
                            ParameterType = "output",
                            ValueType = typeof(int),
                        },
                    }),
                Codec = Codec
            }
    };

    public CustomHICommandEventFactory()
    {
        Commands = new List<IHICommand>();
        Events = new Dictionary<byte, IHIEvent>();
    }

    public IList<IHICommand> Commands { get; }

    public IDictionary<byte, IHIEvent> Events { get; }

    /// <summary>
    /// An unknown name throws KeyNotFoundException from the dictionary indexer, so call HasCommand
    /// or TryCreateCommand first. Each call returns a new wrapper around the same shared
    /// definition.
    /// </summary>
    public IHICommand CreateCommand(string name)
    {
        return new InternalHICommand(commandDefinitions[name]);
    }

    public bool TryCreateCommand(string name, out IHICommand command)
    {
        if (commandDefinitions.TryGetValue(name, out var commandDefinition))
        {
            command = new InternalHICommand(commandDefinition);
            return true;
        }

        command = null;
        return false;
    }

    public IHIEvent CreateEvent(string name)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Throws instead of returning false, so this method cannot be used to probe whether an event
    /// exists.
    /// </summary>
    public bool TryCreateEvent(string name, out IHIEvent hiEvent)
    {
        throw new NotSupportedException();
    }

    public bool HasCommand(string name)
    {
        return commandDefinitions.ContainsKey(name);
    }
}
