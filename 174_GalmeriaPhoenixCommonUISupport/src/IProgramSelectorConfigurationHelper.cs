namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Provides an interface to check program configuration for a specific view.</summary>
public interface IProgramSelectorConfigurationHelper
{
    /// <summary>
    /// Each rule is looked up by view name.
    /// </summary>
    bool HasProgramSelector(string viewName);

    bool ProgramChangeAllowed(string viewName);

    bool ProgramLinkingAllowed(string viewName);

    /// <summary>
    /// Linked programs can be shown as if they were not linked.
    /// </summary>
    bool LinkedAppearAsUnlinked(string viewName);
}
