/*
 * Choices offered when settings may be represcribed: represcribe, keep, or cancel.
 */
namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;

public enum ReprescribeSettingsSelectedOption
{
    Represcribe,
    KeepSettings,
    Cancel
}
