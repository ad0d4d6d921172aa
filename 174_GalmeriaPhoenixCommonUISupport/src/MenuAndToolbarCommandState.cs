using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Defines the state registration collection object that can read descriptions of state condition information for
/// menu and toolbar items.
/// </summary>
internal class MenuAndToolBarCommandState
{
    /// <summary>
    /// Black list state registration object collection that prevents the command from executing if any of the conditions in the list apply.
    /// </summary>
    public MenuAndToolBarStateList? CanExecuteBlacklist { get; set; }

    /// <summary>
    /// White list state registration object collection that allows the command to execute if any of the conditions in the list apply.
    /// </summary>
    public MenuAndToolBarStateList? CanExecuteWhitelist { get; set; }

    /// <summary>
    /// Black list state registration object collection that makes the command unavailable if any of the conditions in the list apply.
    /// </summary>
    public MenuAndToolBarStateList? AvailableBlacklist { get; set; }

    /// <summary>
    /// White list state registration object collection that makes the command available if any of the conditions in the list apply.
    /// </summary>
    public MenuAndToolBarStateList? AvailableWhitelist { get; set; }

    /// <summary>
    /// Only non-empty lists count here, so an empty whitelist next to a filled blacklist is
    /// accepted.
    /// </summary>
    public void Validate(string displayName)
    {
        if (CanExecuteWhitelist?.IsEmpty() == false && CanExecuteBlacklist?.IsEmpty() == false)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                "The command {0} contains both Whitelist and Blacklist conditions defining when the command can execute. This is not allowed.", displayName));
        }

        if (AvailableWhitelist?.IsEmpty() == false && AvailableBlacklist?.IsEmpty() == false)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                "The command {0} contains both Whitelist and Blacklist conditions defining when the command is available. This is not allowed.", displayName));
        }
    }

    /// <summary>
    /// Over all execute method that takes into account both the Available condition and the CanExecute condition for the given
    /// view and property state.
    /// </summary>
    public bool CanExecute(string? currentOrganizerStep, string? currentTaskPaneGroup, string? currentTask, string? currentOverlay, string[] overlays)
    {
        // With no current organizer step the command can never execute, even if it is available.
        if (string.IsNullOrEmpty(currentOrganizerStep))
        {
            return false;
        }

        //Extract the desired property states from the view that are recorded into the registration that defines the state condition options for a command
        if (this.IsAvailable(currentOrganizerStep, currentTaskPaneGroup, currentTask, currentOverlay, overlays))
        {
            // A non-empty blacklist takes precedence and disables the command only on a match.
            if (this.CanExecuteBlacklist is not null && !this.CanExecuteBlacklist.IsEmpty())
            {
                return !this.CanExecuteBlacklist.Contains(currentOrganizerStep, currentTaskPaneGroup, currentTask, currentOverlay, overlays);
            }
            if (this.CanExecuteWhitelist is not null)
            {
                // An existing but empty whitelist denies everything; a missing whitelist allows
                // everything.
                return !this.CanExecuteWhitelist.IsEmpty() && this.CanExecuteWhitelist.Contains(currentOrganizerStep, currentTaskPaneGroup, currentTask, currentOverlay, overlays);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike CanExecute, this evaluates even when there is no current organizer step and passes
    /// the null or empty values through to the lists.
    /// </summary>
    public bool IsAvailable(string? currentOrganizerStep, string? currentTaskPaneGroup, string? currentTask, string? currentOverlay, string[] overlays)
    {
        if (this.AvailableBlacklist is not null && !this.AvailableBlacklist.IsEmpty())
        {
            return !this.AvailableBlacklist.Contains(currentOrganizerStep, currentTaskPaneGroup, currentTask, currentOverlay, overlays);
        }

        if (this.AvailableWhitelist is not null)
        {
            // Same rule as CanExecute: an empty whitelist makes the command unavailable
            // everywhere.
            return !this.AvailableWhitelist.IsEmpty() && this.AvailableWhitelist.Contains(currentOrganizerStep, currentTaskPaneGroup, currentTask, currentOverlay, overlays);
        }

        return true;
    }
}

[Serializable]
public class MenuAndToolBarCommandStatesLayout
{
    public MenuAndToolBarCommandStatesLayout()
    {
        this.Commands = new List<CommandLayout>();
    }

    [XmlElement("Command")]
    public List<CommandLayout> Commands { get; set; }
}

[Serializable]
[System.Diagnostics.DebuggerDisplay("Id={Id}, Name={Name}")]
public class CommandLayout
{
    [XmlAttribute]
    public string? Id { get; set; }

    [XmlAttribute]
    public string? Name { get; set; }

    [XmlAttribute]
    public string? BasedOn { get; set; }

    /// <summary>
    /// XML serialization picks the concrete type from the element name, and FillConditionList
    /// relies on those runtime types to tell blacklists from whitelists.
    /// </summary>
    [XmlElement("Blacklist", typeof(Blacklist))]
    [XmlElement("Whitelist", typeof(Whitelist))]
    public List<ConditionsLayout>? Conditions { get; set; }
}

[Serializable]
public class StateEntityLayout
{
    [XmlAttribute]
    public string? Id { get; set; }
}
