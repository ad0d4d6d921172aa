/*
 * Loads command state rules from a configuration document and answers whether a menu or toolbar
 * command can execute or is available in the current navigation state. The constructor loads the
 * "Standard" document through the configuration support, which calls ValidateXml.
 * InitializeStateConditions then turns each command with an Id into a MenuAndToolBarCommandState,
 * merging in the conditions of its BasedOn ancestors. CanExecute and IsAvailable evaluate those
 * states against the navigation control and keep the results in two caches. The caches are cleared
 * when navigation changes or when a view is activated or deactivated, so the next query reads the
 * new state.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.ApplicationService.ConfigurationService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Exported as a singleton. The state descriptions and both result caches are shared by every
/// caller, so they are held in concurrent dictionaries.
/// </summary>
[Export(typeof(IMenuAndToolBarCommandManager), IsSingleton = true)]
public class MenuAndToolBarCommandManager : IMenuAndToolBarCommandManager
{
    // currently, the mode is hard-coded, because in the future this lock-out will no longer be based on modes but dynamically versified
    private MenuAndToolBarCommandStatesLayout layout;
    /// <summary>
    /// Read only when a result is computed. It supplies the organizer step, task group, task,
    /// active overlay and overlay list that each rule is checked against.
    /// </summary>
    private readonly Lazy<INavigationControl> navigationControl;
    /// <summary>
    /// Maps a command Id to its merged rules. The map is rebuilt by InitializeStateConditions, and
    /// a command with no entry is always allowed.
    /// </summary>
    private readonly ConcurrentDictionary<string, MenuAndToolBarCommandState> stateDescriptions = new ConcurrentDictionary<string, MenuAndToolBarCommandState>();
    private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
    private readonly Lazy<IEventAggregator> eventAggregator;
    /// <summary>
    /// Caches CanExecute results by command Id. A missing key or a null value counts as a miss.
    /// InvalidateCache clears it.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool?> cachedCanExecuteCommandState = new ConcurrentDictionary<string, bool?>();
    /// <summary>
    /// Caches IsAvailable results by command Id, in the same way as the CanExecute cache.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool?> cachedIsAvailableCommandState = new ConcurrentDictionary<string, bool?>();
    /// <summary>
    /// Set when the layout is loaded, so that a later BasedOn error can name the document it came
    /// from.
    /// </summary>
    private string documentName = "";

    [ImportingConstructor]
    public MenuAndToolBarCommandManager(Lazy<INavigationControl> navigationControl,
                                        Lazy<IConfigurationManagerSupport> configurationManagerSupport,
                                        Lazy<IEventAggregator> eventAggregator)
    {
        this.navigationControl = navigationControl;
        this.configurationManagerSupport = configurationManagerSupport;
        this.eventAggregator = eventAggregator;

        // Must run after the fields above are assigned, because loading reads
        // configurationManagerSupport.Value.
        InitializeStateConditions("Standard");

        // A navigation change clears the caches and also asks the toolbar to requery. The two view
        // events below only clear the caches.
        eventAggregator.Value.Subscribe<NavigationChangedEvent>(this.OnNavigationChanged);
        eventAggregator.Value.Subscribe<AfterNewViewActivated>((activated) => this.InvalidateCache());
        eventAggregator.Value.Subscribe<ViewDeactivatedEvent>((activated) => this.InvalidateCache());
    }

    /// <summary>
    /// If the command name is in the states collection, check whether the command should be
    /// enabled according to the registered conditions and the current infomation about the navigation control.
    /// If either the command has no registered state conditions, the CanExecute state is always true.
    /// </summary>
    public bool CanExecute(string commandId)
    {
        // A null or whitespace Id is rejected here, before the cache lookup.
        if (string.IsNullOrWhiteSpace(commandId))
        {
            throw new ArgumentException("Command Id is empty", "commandId");
        }

        if (this.cachedCanExecuteCommandState.TryGetValue(commandId, out bool? cached) && cached != null)
        {
            return cached.Value;
        }

        if (this.stateDescriptions.TryGetValue(commandId, out MenuAndToolBarCommandState? cmdConditionDescription))
        {
            // Reaches this point only on a cache miss. MenuAndToolBarCommandState.CanExecute
            // returns false when the organizer step is empty or the command is not available. A
            // non-empty blacklist allows execution unless it matches. A whitelist allows execution
            // only if it is non-empty and matches. With neither list, execution is allowed.
            bool canExecute = cmdConditionDescription.CanExecute(this.navigationControl.Value.OrganizerStep,
                                                                 this.navigationControl.Value.TaskGroup,
                                                                 this.navigationControl.Value.Task,
                                                                 this.navigationControl.Value.ActiveOverlay,
                                                                 this.navigationControl.Value.Overlays);

            // Overwrites any value that a concurrent caller stored. Both callers computed it from
            // the same navigation state.
            this.cachedCanExecuteCommandState.AddOrUpdate(commandId, canExecute, (k, v) => canExecute);

            return canExecute;
        }
        else
        {
            // An unconfigured command is allowed, and this result is not cached.
            return true;
        }
    }

    /// <summary>
    /// If the command name is in the states collection, check whether the command is considered available
    /// according to the registered conditions and the current infomation about the navigation control.
    /// If either the command has no registered state conditions, the Available state is always true.
    /// </summary>
    public bool IsAvailable(string commandId)
    {
        if (string.IsNullOrWhiteSpace(commandId))
        {
            throw new ArgumentException("Command Id is empty", "commandId");
        }

        if (this.cachedIsAvailableCommandState.TryGetValue(commandId, out bool? cached) && cached != null)
        {
            return cached.Value;
        }

        // IsAvailable uses the same rules as CanExecute with the Available lists, except that an
        // empty organizer step does not by itself make the command unavailable.
        if (this.stateDescriptions.TryGetValue(commandId, out MenuAndToolBarCommandState? cmdstateDescription))
        {
            bool isAvailable = cmdstateDescription.IsAvailable(this.navigationControl.Value.OrganizerStep,
                                                               this.navigationControl.Value.TaskGroup,
                                                               this.navigationControl.Value.Task,
                                                               this.navigationControl.Value.ActiveOverlay,
                                                               this.navigationControl.Value.Overlays);

            // Stored until the next navigation or view event clears the cache.
            this.cachedIsAvailableCommandState.AddOrUpdate(commandId, isAvailable, (k, v) => isAvailable);

            return isAvailable;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Handles NavigationChanged event, when navigation is changed, clear the cached states to refresh the allowance.
    /// </summary>
    private void OnNavigationChanged(NavigationChangedEvent e)
    {
        this.InvalidateCache();

        // Published after clearing, so that listeners which requery get freshly computed values
        // instead of stale cached ones.
        this.eventAggregator.Value.Publish(new ToolBarCommandsRequerySuggestedEvent());
    }

    /// <summary>
    /// Clears both caches, so every command is evaluated again on its next query.
    /// </summary>
    internal void InvalidateCache()
    {
        this.cachedCanExecuteCommandState.Clear();
        this.cachedIsAvailableCommandState.Clear();
    }

    private MenuAndToolBarCommandStatesLayout LoadCommandStatesLayout(string mode)
    {
        // For mode "Standard" the document name is "MenuAndToolBarCommandsStates.Standard". It is
        // stored in the field for use in error messages.
        this.documentName = "MenuAndToolBarCommandsStates." + mode;
        // The document is loaded from the "CommonUI" area, and ValidateXml is passed along as the
        // validation callback.
        return this.configurationManagerSupport.Value.LoadConfigurationDocument<MenuAndToolBarCommandStatesLayout>(ValidateXml, this.documentName, "CommonUI");
    }

    /// <summary>
    /// Wipe out any previous state descriptions defined, load new ones from the XML based on the choosen prefix and fill the collection with
    /// stateDescription objects describing the state of possible conditions.
    /// </summary>
    private void InitializeStateConditions(string mode)
    {
        // The layout is stored in the field before the descriptions are built, because
        // InheritConditions looks up BasedOn parents in this.layout.
        this.layout = this.LoadCommandStatesLayout(mode);

        // Cleared before the null check. If no layout loads, no descriptions remain and every
        // command is allowed.
        this.stateDescriptions.Clear();

        if (this.layout is null)
        {
            return;
        }

        foreach (CommandLayout command in this.layout.Commands)
        {
            // A command without an Id gets no description of its own. It can still act as a
            // BasedOn parent, because parents are found by Name.
            if (!string.IsNullOrEmpty(command.Id))
            {
                this.AddCommandStateDescription(command);
            }
        }
    }

    /// <summary>
    /// Get all available state condition boundaries for the command name, recursivly parsing the basedOn attribute if defined.
    /// </summary>
    /// <param name="cmdLayout">Command layout to add state description for.</param>
    // ReSharper disable once FunctionComplexityOverflow
    private void AddCommandStateDescription(CommandLayout cmdLayout)
    {
        if (cmdLayout is null)
        {
            return;
        }

        MenuAndToolBarCommandState commandStateDescription = new MenuAndToolBarCommandState();

        try
        {
            // The command's own conditions are added first. Each ancestor's conditions are then
            // appended into the same lists, from the nearest parent up.
            FillConditionList(commandStateDescription, cmdLayout);

            if (!string.IsNullOrEmpty(cmdLayout.BasedOn))
            {
                this.InheritConditions(commandStateDescription, cmdLayout);
            }

            // Runs after inheritance is merged. If a child whitelists CanExecute and its parent
            // blacklists it, both lists are non-empty and validation fails here.
            commandStateDescription.Validate(cmdLayout.Id);
        }
        catch (InvalidOperationException ex)
        {
            // Wraps the failure so the message names the offending command Id. The original
            // exception is kept as the inner exception.
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The state description for the command '{0}' is invalid. Details: {1}", cmdLayout.Id, ex.Message), ex);
        }

        // If two commands share an Id, the one processed later replaces the earlier one.
        this.stateDescriptions.AddOrUpdate(cmdLayout.Id, commandStateDescription, (k, v) => commandStateDescription);
    }

    private static void FillConditionList(MenuAndToolBarCommandState stateDescription, CommandLayout cmdLayout)
    {
        // A command with no Whitelist or Blacklist elements adds nothing. Its lists stay null, and
        // that means "allowed".
        if (cmdLayout.Conditions is null || cmdLayout.Conditions.Count == 0)
        {
            return;
        }

        // Picks the conditions whose Type includes CanExecute. A condition typed
        // AvailableAndCanExecute is picked here and again in the Available pass below.
        List<ConditionsLayout> cmdConditions = cmdLayout.Conditions
            .Where(c => c.ConditionLayoutType.HasFlag(ConditionLayoutTypes.CanExecute))
            .ToList();

        if (cmdConditions.Count > 0)
        {
            MenuAndToolBarStateList stateList;

            // The first matching condition decides which list all matching conditions go into. Any
            // type other than Blacklist selects the whitelist. ValidateXml rejects a command whose
            // whitelists and blacklists share a flag.
            if (cmdConditions[0].GetType() != typeof(Blacklist))
            {
                // An existing list of the same kind is reused, so when a BasedOn parent calls
                // this after the child, the parent's conditions are merged into the child's
                // list of that kind.
                stateList =
                    stateDescription.CanExecuteWhitelist ??= new MenuAndToolBarStateList();
            }
            else
            {
                stateList =
                    stateDescription.CanExecuteBlacklist ??= new MenuAndToolBarStateList();
            }

            foreach (ConditionsLayout condition in cmdConditions)
            {
                FillConditions(condition, stateList);
            }
        }

        // A second pass, which fills the Available lists in the same way.
        cmdConditions = cmdLayout.Conditions
            .Where(c => c.ConditionLayoutType.HasFlag(ConditionLayoutTypes.Available))
            .ToList();

        if (cmdConditions.Count > 0)
        {
            MenuAndToolBarStateList stateList;

            if (cmdConditions[0].GetType() != typeof(Blacklist))
            {
                stateList =
                    stateDescription.AvailableWhitelist ??= new MenuAndToolBarStateList();
            }
            else
            {
                stateList =
                    stateDescription.AvailableBlacklist ??= new MenuAndToolBarStateList();
            }

            foreach (ConditionsLayout condition in cmdConditions)
            {
                FillConditions(condition, stateList);
            }
        }
    }

    private void InheritConditions(MenuAndToolBarCommandState stateDescription,
                                   CommandLayout cmd)
    {
        // Finds the parent by Name, not by Id, and uses the first match.
        CommandLayout? defined = this.layout.Commands.FirstOrDefault(c => c.Name == cmd.BasedOn);

        if (defined is null)
        {
            this.ThrowParentNotFound(cmd);
            return;
        }

        FillConditionList(stateDescription, defined);

        // if the base has a base, inherit the base's definition as well
        if (!string.IsNullOrEmpty(defined.BasedOn))
        {
            // This recursion ends because ValidateXml accepts a parent only if it appears above
            // the child in the document, so no chain can loop.
            this.InheritConditions(stateDescription, defined);
        }
    }

    private void ThrowParentNotFound(CommandLayout cmd)
    {
        // The message gives the document name, the child Id and the missing BasedOn name.
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The Menu and Tool Bar Command States layout configuration file '{0}' is invalid. Command.Id={1} sets the BasedOn=\"{2}\" attribute, but there is no such base element.",
            this.documentName, cmd.Id, cmd.BasedOn));
    }

    /// <summary>
    /// Appends the Ids from one Whitelist or Blacklist element into the destination. Duplicates are
    /// kept, and inherited entries simply add to what is already there.
    /// </summary>
    private static void FillConditions(ConditionsLayout conditions, MenuAndToolBarStateList destination)
    {
        if (conditions.OrganizerSteps.Count > 0)
        {
            destination.OrganizerSteps.AddRange(conditions.OrganizerSteps.Select(c => c.Id));
        }

        if (conditions.TaskGroups.Count > 0)
        {
            destination.TaskGroups.AddRange(conditions.TaskGroups.Select(c => c.Id));
        }

        if (conditions.Tasks.Count > 0)
        {
            destination.Tasks.AddRange(conditions.Tasks.Select(c => c.Id));
        }

        if (conditions.Overlays.Count > 0)
        {
            // Overlays keep their condition type along with their Id, because overlay matching
            // uses both.
            destination.Overlays.AddRange(conditions.Overlays.Select(c => new OverlayItem { Id = c.Id, Type = c.ConditionType }));
        }
    }

    private static bool ValidateXml(XElement xElement, string configurationFileName)
    {
        // Wraps the element in a new XDocument, and requires the root to be named
        // MenuAndToolBarCommandStatesLayout.
        XDocument xDoc = new XDocument(xElement);
        if (xDoc.Root is null || xDoc.Root.Name != XName.Get("MenuAndToolBarCommandStatesLayout"))
        {
            // A wrong root is thrown at once. Every later problem is collected and reported
            // together.
            throw new XmlException("Xml root element is missing.");
        }

        List<Exception> errors = new List<Exception>();

        // get all command elements before proceeding with whitelist and blacklist validation
        List<XElement> allCommands = xDoc.Root.Elements(XName.Get("Command")).ToList();

        foreach (XElement cmd in allCommands)
        {
            string commandName;
            XAttribute? commandNameRef = cmd.Attribute(XName.Get("Name"));
            XAttribute? commandIdRef = cmd.Attribute(XName.Get("Id"));
            if (commandNameRef is null && commandIdRef is null)
            {
                errors.Add(new XmlException("Invalid command definition. Command must provide either 'Id', 'Name', or both 'Id' and 'Name' attributes."));
                // This label is used only to identify the command in later error messages.
                commandName = "(unnamed)";
            }
            else
            {
                // The label prefers Name. For example, Name="Print" gives with Name="Print", and
                // an element with only Id="Save" gives 'Save'.
                commandName = commandNameRef is not null
                    ? "with Name=\"" + commandNameRef.Value + "\""
                    : "'" + commandIdRef!.Value + "'";
            }

            // An attribute that is present but empty is an error. An attribute that is absent is
            // not.
            if (commandNameRef is not null && string.IsNullOrEmpty(commandNameRef.Value))
            {
                string details = string.Format(CultureInfo.InvariantCulture, "Invalid definition in the command {0}. 'Name' attribute value can not be null.", commandName);
                errors.Add(new XmlException(details));
            }

            if (commandIdRef is not null && string.IsNullOrEmpty(commandIdRef.Value))
            {
                string details = string.Format(CultureInfo.InvariantCulture, "Invalid definition in the command {0}. 'Id' attribute value can not be null.", commandName);
                errors.Add(new XmlException(details));
            }

            // check basedOn attribute
            XAttribute? basedOnRef = cmd.Attribute(XName.Get("BasedOn"));

            if (basedOnRef is not null && string.IsNullOrEmpty(basedOnRef.Value))
            {
                string details = string.Format(CultureInfo.InvariantCulture, "Invalid definition in the command {0}. 'BasedOn' attribute value can not be null.", commandName);
                errors.Add(new XmlException(details));
            }
            else if (basedOnRef is not null)
            {
                string basedOn = basedOnRef.Value;
                // Matches on the Name attribute, as InheritConditions does at load time.
                XElement? parent = allCommands.FirstOrDefault(c => c.Attribute(XName.Get("Name"))?.Value == basedOn);

                if (parent is null)
                {
                    string details = string.Format(CultureInfo.InvariantCulture, "Invalid command definition. Command {0} defines attribute 'BasedOn=\"{1}\"' but there is no such parent element defined.", commandName, basedOn);
                    errors.Add(new XmlException(details));
                }
                else
                {
                    int parentIndex = allCommands.IndexOf(parent);
                    // The parent must appear earlier in the document. A command based on itself
                    // has the same index and is rejected.
                    if (allCommands.IndexOf(cmd) <= parentIndex)
                    {
                        string details = string.Format(CultureInfo.InvariantCulture, "Invalid command definition. Command {0} can only derive from parents defined above in the xml file (to avoid circular references).", commandName);
                        errors.Add(new XmlException(details));
                    }
                }
            }

            // Only commands with child elements are checked for list rules.
            if (cmd.Elements().ToList().Count > 0)
            {
                List<XElement> whitelist = cmd.Elements(XName.Get("Whitelist")).ToList();
                List<XElement> blacklist = cmd.Elements(XName.Get("Blacklist")).ToList();

                // A list without a Type attribute counts as AvailableAndCanExecute. An untyped
                // whitelist and any blacklist therefore conflict on both flags.
                bool whitelistCanExecute = whitelist.Any(e => AttributeHasFlag(e.Attribute("Type")?.Value, ConditionLayoutTypes.CanExecute));
                bool blacklistCanExecute = blacklist.Any(e => AttributeHasFlag(e.Attribute("Type")?.Value, ConditionLayoutTypes.CanExecute));

                if (whitelistCanExecute && blacklistCanExecute)
                {
                    string details = string.Format(CultureInfo.InvariantCulture, "Invalid command definition. Command {0} can not both Whitelist and Blacklist the CanExecute condition.", commandName);
                    errors.Add(new InvalidOperationException(details));
                }

                bool whitelistAvailable = whitelist.Any(e => AttributeHasFlag(e.Attribute("Type")?.Value, ConditionLayoutTypes.Available));
                bool blacklistAvailable = blacklist.Any(e => AttributeHasFlag(e.Attribute("Type")?.Value, ConditionLayoutTypes.Available));

                if (whitelistAvailable && blacklistAvailable)
                {
                    string details = string.Format(CultureInfo.InvariantCulture, "Invalid command definition. Command {0} can not both Whitelist and Blacklist the Available condition.", commandName);
                    errors.Add(new InvalidOperationException(details));
                }

                // Child elements are present, but none of them is a Whitelist or a Blacklist.
                if (!whitelist.Any() && !blacklist.Any())
                {
                    string details = string.Format(CultureInfo.InvariantCulture, "Invalid command definition. Command {0} must contain a Whitelist or a Blacklist.", commandName);
                    errors.Add(new InvalidOperationException(details));
                }
            }
        }

        if (errors.Count > 0)
        {
            // All collected problems are reported together as inner exceptions.
            throw new AggregateException(
                "The menu and tool bar state definition file '" + configurationFileName + "' is not valid. See inner exceptions for details.",
                errors.ToArray());
        }

        return true;
    }

    /// <summary>
    /// An empty or missing value means both flags. Any other value goes through Enum.Parse, which
    /// throws for an unknown name. That exception leaves ValidateXml directly and is not collected.
    /// </summary>
    private static bool AttributeHasFlag(string? value, ConditionLayoutTypes layoutType)
    {
        ConditionLayoutTypes layouts;
        if (string.IsNullOrEmpty(value))
        {
            layouts = ConditionLayoutTypes.AvailableAndCanExecute;
        }
        else
        {
            layouts = (ConditionLayoutTypes)Enum.Parse(typeof(ConditionLayoutTypes), value);
        }

        // HasFlag is true only when every bit of layoutType is set in the value.
        return layouts.HasFlag(layoutType);
    }
}
