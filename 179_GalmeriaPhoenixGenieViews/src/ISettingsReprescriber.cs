/*
 * Asks the user about represcribing settings from a config and returns the result; the two
 * optional Action callbacks default to null.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Support;
using System;

namespace Galmeria.Phoenix.GenieViews
{
    public interface ISettingsReprescriber
    {
        ReprescribeSettingsConfirmationResult AskUserForReprescription(ReprescribeConfirmationConfig config, Action beforeReprescribe = null,  Action beforeKeepSettings = null);
    }
}
