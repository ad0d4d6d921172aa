/*
 * Base class for modules that build menu and toolbar commands. It gives each command its Id, its
 * resource keys and rules for whether it can execute and is available. CreateCommand either uses
 * the module's own delegates or combines a wrapped base command with the
 * IMenuAndToolBarCommandManager rules for the same Id. Commands registered as IUICommand are
 * remembered so RefreshCommands can refresh them all at once.
 */
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.CommonUI.CommonUIExtension;

namespace Galmeria.Phoenix.CommonUI.Support;

public abstract class MenuAndToolBarCommandModule : Module, ILoggable
{
    private readonly Lazy<IEventAggregator> eventAggregator;
    private readonly ILogging? logging;
    private readonly Lazy<IViewController> viewController;
    private readonly Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager;

    public ILogging? Logging => this.logging;
    protected Lazy<IFittingSupport> FittingSupport { get; }
    protected Lazy<ISelectionSupport> SelectionSupport { get; }
    /// <summary>
    /// Holds only the registered commands that implement IUICommand. These are the commands
    /// RefreshCommands refreshes.
    /// </summary>
    private readonly IList<IUICommand> commands = new List<IUICommand>();

    protected MenuAndToolBarCommandModule(
        Lazy<IViewController> viewController,
        Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ISelectionSupport> selectionSupport,
        IModuleSupport moduleSupport,
        ILogging? logging = null)
        : base(moduleSupport)
    {
        this.viewController = viewController;
        this.menuAndToolBarCommandManager = menuAndToolBarCommandManager;
        this.FittingSupport = fittingSupport;
        this.SelectionSupport = selectionSupport;
        // Taken from the module support and passed to the UICommand and HierarchicalUICommand
        // instances created here.
        this.eventAggregator = moduleSupport.EventAggregator;
        this.logging = logging;
    }

    protected override void RegisterCommand(IPhoenixCommand command)
    {
        // Base registration always happens. A command that is not an IUICommand is still
        // registered, but it is logged and never refreshed.
        base.RegisterCommand(command);

        if (command is IUICommand uiCommand)
        {
            this.commands.Add(uiCommand);
        }
        else
        {
            this.Log()
                .Warn("Invalid menu/toolbar command '{0}' - it needs to implement IUICommand", command.Id);
        }
    }

    protected HierarchicalUICommand CreateHierarchicalUiCommand(
        string id,
        ICommand prototype)
    {
        if (prototype is null)
        {
            throw new ArgumentException("Missing prototype command");
        }

        // The prototype supplies the command behaviour. The id only sets the identity and resource
        // keys.
        HierarchicalUICommand result = new HierarchicalUICommand(prototype, this.eventAggregator);
        FillCommandProperties(result, id);
        return result;
    }

    protected UICommand CreateCommand(string id, Action execute, Func<bool>? canExecute, Func<bool>? isAvailable = null)
    {
        if (execute is null)
        {
            throw new ArgumentException("Missing action to execute");
        }

        // An isAvailable delegate is accepted only together with a canExecute delegate.
        if (canExecute is null)
        {
            if (isAvailable is not null)
            {
                throw new ArgumentException("Missing CanExecute delegate");
            }
        }

        UICommand result;
        if (canExecute is null)
        {
            result = new UICommand(execute, null, this.eventAggregator);
        }
        else if (isAvailable is null)
        {
            // With no isAvailable delegate, availability comes from the manager's rules for this
            // id. The canExecute delegate is used as given.
            result = new UICommand(execute, canExecute, () => { return this.IsAvailable(id); }, this.eventAggregator);
        }
        else
        {
            result = new UICommand(execute, canExecute, isAvailable, this.eventAggregator);
        }

        FillCommandProperties(result, id);
        return result;
    }

    protected UICommand CreateCommand(string id, IPhoenixCommand baseCommand)
    {
        if (baseCommand is null)
        {
            // A null base command is logged. The returned placeholder has the identity and keys,
            // but no behaviour.
            this.Log().Error("Base command for the id '{0}' can't be null", id);
            UICommand command = new UICommand();
            FillCommandProperties(command, id);
            return command;
        }

        // The manager is checked first. When its rules deny, the base command is not asked.
        Predicate<object> canExecute = param => this.menuAndToolBarCommandManager.Value.CanExecute(id) && baseCommand.CanExecute(param);
        Func<bool> isAvailable = () => this.menuAndToolBarCommandManager.Value.IsAvailable(id) && baseCommand.IsAvailable();

        UICommand<object> newCommand = new UICommand<object>(baseCommand.Execute, canExecute, isAvailable);
        FillCommandProperties(newCommand, id);

        // register for the event to refresh the UICommand
        WeakEventManager<ICommand, EventArgs>.AddHandler(baseCommand, "CanExecuteChanged", (s, e) => { newCommand.Refresh(); });

        return newCommand;
    }

    protected bool CanExecute(string commandId)
    {
        return this.menuAndToolBarCommandManager.Value.CanExecute(commandId);
    }

    protected bool IsAvailable(string commandId)
    {
        return this.menuAndToolBarCommandManager.Value.IsAvailable(commandId);
    }

    protected static string GetToolTipKey(string commandName)
    {
        // For id "Save", this gives "String.Command.Save.Description". GetLabelKey gives
        // "String.Command.Save.Label".
        return string.Format(CultureInfo.InvariantCulture, MenuAndToolBarCommandModule.ToolTipFormat, commandName);
    }
    protected static string GetLabelKey(string commandName)
    {
        return string.Format(CultureInfo.InvariantCulture, MenuAndToolBarCommandModule.LabelFormat, commandName);
    }
    private const string ToolTipFormat = "String.Command.{0}.Description";
    private const string LabelFormat = "String.Command.{0}.Label";

    protected void RefreshCommands()
    {
        // Refreshes every registered IUICommand, for example after state that their delegates read
        // has changed.
        this.commands.ForEach(c => c.Refresh());
    }

    protected bool IsCurrentViewBusy => this.viewController.Value.IsActiveViewBusy();
    protected bool IsInFineTuningMode => this.FittingSupport.Value.IsInFineTuning;

    public static void FillCommandProperties([NotNull]UIDataItem command, string id)
    {
        command.Id = id;
        command.DescriptionKey = MenuAndToolBarCommandModule.GetToolTipKey(id);
        command.LabelKey = MenuAndToolBarCommandModule.GetLabelKey(id);
        // The graphic key is the id itself. FillCommandPropertiesWithoutGraphicKey leaves
        // GraphicKey unchanged.
        command.GraphicKey = id;
    }

    public static void FillCommandPropertiesWithoutGraphicKey([NotNull] UIDataItem command, string id)
    {
        command.Id = id;
        command.DescriptionKey = MenuAndToolBarCommandModule.GetToolTipKey(id);
        command.LabelKey = MenuAndToolBarCommandModule.GetLabelKey(id);
    }

    public static void SetCommandDescription([NotNull] UIDataItem command, string id)
    {
        // Replaces only the description key and leaves the Id, label and graphic unchanged.
        command.DescriptionKey = MenuAndToolBarCommandModule.GetToolTipKey(id);
    }
}
