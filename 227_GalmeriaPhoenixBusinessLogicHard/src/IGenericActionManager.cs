/*
 * Runs named actions against a port of a medium session. Each action supplies its inputs as a
 * read-only dictionary and builds its own typed response from an outputs dictionary, so the
 * manager only passes dictionaries between them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal interface IGenericActionManager
{
    Task<IGenericActionResponse> InvokeActionAsync(string mediumSessionId, string port, IGenericAction action);
    Task<IGenericActionResponse[]> InvokeActionsAsync(string mediumSessionId, string port, params IGenericAction[] actions);
}

internal interface IGenericActionResponse
{
    string ActionName { get; }
}

internal interface IGenericAction
{
    string ActionName { get; }
    IReadOnlyDictionary<string, object> PrepareInputs();
    /// <summary>
    /// The returned response carries an ActionName that identifies which action it answers.
    /// </summary>
    IGenericActionResponse CreateResponse(IReadOnlyDictionary<string, object> outputs);
}
