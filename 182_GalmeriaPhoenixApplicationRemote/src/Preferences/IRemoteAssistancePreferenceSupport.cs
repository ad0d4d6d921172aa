/*
 * Preferences hook: reports whether there is content to show and supplies a string-keyed predicate
 * from GetConditionForRaNotInUse.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Preferences;

public interface IRemoteAssistancePreferenceSupport
{
    bool HasContentToShow();

    KeyValuePair<string, Func<object, bool>> GetConditionForRaNotInUse();
}
