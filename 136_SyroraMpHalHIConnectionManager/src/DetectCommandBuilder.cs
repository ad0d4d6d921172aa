/*
 * Collects detect operations keyed by an integer token, each with its own parameter dictionary.
 * Every operation and parameter name is checked against the DetectCatalog before it is accepted.
 * Build turns the entries into DetectCommand objects and then starts over with an empty map, so
 * the same builder can assemble the next batch.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Syrora.MpHal.HIConnectionManager;

public class DetectCommandBuilder : IDetectCommandBuilder
{
    private readonly DetectCatalog detectCatalog;
    private IDictionary<int, (string name, Dictionary<string, object> inputParams)> commands =
        new Dictionary<int, (string name, Dictionary<string, object> inputParams)>();

    public DetectCommandBuilder(DetectCatalog detectCatalog)
    {
        this.detectCatalog = detectCatalog;
    }

    /// <inheritdoc />
    public IDetectCommandBuilder AddCommand(string name, int commandToken)
    {
        if (detectCatalog.Operations.All(op => op.Name != name))
        {
            throw new ArgumentException("Operation name is not present in detect catalog.");
        }

        // Reusing a token replaces the earlier operation and drops any parameters already added to
        // it.
        commands[commandToken] = (name, new Dictionary<string, object>());
        return this;
    }

    /// <inheritdoc />
    public IDetectCommandBuilder AddParameter(int commandToken, string name, object value)
    {
        if (!commands.TryGetValue(commandToken, out var command))
        {
            throw new ArgumentException($"Command token: {commandToken} is not defined.");
        }

        var (commandName, inputParams) = command;
        var operationInfo = detectCatalog.Operations.First(op => op.Name == commandName);
        if (operationInfo.InputParameters.All(p => p.Key != name))
        {
            throw new ArgumentException("Operation parameter name is not present in detect catalog.");
        }

        // Adding the same parameter name twice to one command throws ArgumentException from
        // Dictionary.Add.
        inputParams.Add(name, value);

        return this;
    }

    /// <inheritdoc />
    public DetectCommand[] Build()
    {
        // Commands come out in the dictionary's enumeration order, not sorted by token.
        var result = commands.Values
            .Select(command => new DetectCommand
            {
                Name = command.name,
                Input = command.inputParams
            })
            .ToArray();
        commands = new Dictionary<int, (string name, Dictionary<string, object> inputParams)>();
        return result;
    }
}
