/*
 * Picks out command-line arguments that start with -NoahModuleAPI and reads numeric Action= and
 * Module= values from them. Arguments are checked in command-line order, and the first value found
 * for each id is kept. For example, -NoahModuleAPIAction=42 gives ActionId 42 and leaves ModuleId
 * null.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

internal class NoahCommandLineArgumentsProvider : INoahCommandLineArgumentsProvider
{
    // beginning of string to identify noah arguments from others
    private const string NoahArgumentStart = "-NoahModuleAPI";
    
    // names of custom arguments that noah passes on application start that are not covered by current application architecture
    private const string NoahActionArgumentName = "Action=";
    private const string NoahModuleArgumentName = "Module=";

    private readonly ICommandLineArgumentsProvider commandLineArgumentsProvider;

    public NoahCommandLineArgumentsProvider(ICommandLineArgumentsProvider commandLineArgumentsProvider)
    {
        this.commandLineArgumentsProvider = commandLineArgumentsProvider;
    }

    public NoahCommandLineArguments GetNoahArguments()
    {
        var result = new NoahCommandLineArguments();
        // One argument can supply both ids, or each id can come from a different argument.
        foreach(var noahArgument in this.FindNoahArguments())
        {
            this.ParseNoahArgument(result, noahArgument);
        }

        return result;
    }

    private void ParseNoahArgument(NoahCommandLineArguments result, string noahArgument)
    {
        // Only unset ids are filled, so a later argument never overrides an earlier value.
        if (!result.ActionId.HasValue)
        {
            result.ActionId = TryExtractArgument(noahArgument, NoahActionArgumentName);
        }

        if (!result.ModuleId.HasValue)
        {
            result.ModuleId = TryExtractArgument(noahArgument, NoahModuleArgumentName);
        }
    }

    private static int? TryExtractArgument(string noahArgument, string argumentName)
    {
        // Ordinal search finds the first occurrence only.
        var argumentNameIndex = noahArgument.IndexOf(argumentName, System.StringComparison.Ordinal);
        if (argumentNameIndex == -1)
        {
            return null;
        }

        var idStartIndex = argumentNameIndex + argumentName.Length;
        var idEndIndex = idStartIndex;
        // Reads the run of digits right after the name, so Module=7x gives 7.
        while(idEndIndex < noahArgument.Length && char.IsDigit(noahArgument[idEndIndex]))
        {
            idEndIndex++;
        }

        // A name followed by no digit, such as Action=x, gives null.
        if(idEndIndex == idStartIndex)
        {
            return null;
        }

        var idString = noahArgument.Substring(idStartIndex, idEndIndex - idStartIndex);

        // A value too large for int, such as Action=99999999999, fails to parse and gives null.
        return int.TryParse(idString, out var id) ? id : null;
    }

    private IEnumerable<string> FindNoahArguments()
    {
        var arguments = this.commandLineArgumentsProvider.Arguments;
        foreach (var argument in arguments)
        {
            // Only arguments beginning with the prefix are scanned; all other arguments are
            // ignored.
            if(argument.StartsWith(NoahArgumentStart))
            {
                yield return argument;
            }
        }
    }
}
