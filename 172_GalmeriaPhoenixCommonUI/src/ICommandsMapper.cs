/*
 * Binds command names to caller actions; object-parameter actions and can-execute checks come in
 * optional string-keyed dictionaries that default to null.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public interface ICommandsMapper
    {
        void MapCommandsWithUserDefinedActions(IDictionary<string, Action> actionsMapping, IDictionary<string, Action<object>> objectCommands = null, IDictionary<string, Func<bool>> canExecutes = null);
    }
}
