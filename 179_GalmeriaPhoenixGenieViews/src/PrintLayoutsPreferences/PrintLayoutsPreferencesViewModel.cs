/*
 * Shows the stored print templates as a list in which each entry carries edit and remove commands,
 * plus a separate command to add a new template. The list is built from template storage on
 * Initialize and rebuilt whenever a PrintTemplateListChangedEvent arrives. That subscription
 * follows the base class's subscribe and unsubscribe hooks. Adding and editing both go through the
 * "EditTemplate" command, and removing goes through a confirmation dialog. Each of these actions
 * is also reported to the usage logger.
 */
namespace Galmeria.Phoenix.GenieViews.PrintLayoutsPreferences;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.PrintTemplateEditor;

[Export(typeof(PrintLayoutsPreferencesViewModel), IsSingleton = false)]
public class PrintLayoutsPreferencesViewModel : ResettablePreferencePanelViewModel
{
    private readonly Lazy<IPrintTemplateStorageSupport> printTemplateStorageSupport;
    private readonly Lazy<IConfirmationService> confirmationService;
    private readonly Lazy<IUsageLogger> usageLogger;

    /// <summary>
    /// The whole list is replaced by Reset on each load; entries are never patched one by one.
    /// </summary>
    public UICollection<UIDataItem> TemplateList { get; } = new();

    [ImportingConstructor]
    public PrintLayoutsPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPrintTemplateStorageSupport> printTemplateStorageSupport, Lazy<IConfirmationService> confirmationService,
        Lazy<IUsageLogger> usageLogger, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry) : base(viewModelSupport, preferenceManager, assemblyRegistry)
    {
        this.printTemplateStorageSupport = printTemplateStorageSupport;
        this.confirmationService = confirmationService;
        this.usageLogger = usageLogger;
    }

    /// <summary>
    /// Stays null until AddCommands has run, because it is only created there.
    /// </summary>
    public UICommand AddTemplateCommand { get; private set; }

    protected override void AddCommands()
    {
        base.AddCommands();

        InitializeCommands();
    }

    private void InitializeCommands()
    {
        AddTemplateCommand = new UICommand(
            () =>
            {
                // Logs the add action, then runs "EditTemplate" with a null parameter, whereas
                // edit entries pass the template's id.
                usageLogger.Value.PreferencesTitlePageTemplateAddNewAction();
                ((ICommand)GetCommand("EditTemplate")).Execute(null);
            })
        {
            LabelKey = "String.Preferences.PrintLayouts.AddNew"
        };
    }

    public override void Initialize()
    {
        base.Initialize();
        LoadPrintTemplatesFromProperties();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();

        SubscribeToEvent<PrintTemplateListChangedEvent>(OnReloadPrintTemplates);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();

        UnsubscribeFromEvent<PrintTemplateListChangedEvent>(OnReloadPrintTemplates);
    }

    private void OnReloadPrintTemplates(PrintTemplateListChangedEvent obj)
    {
        LoadPrintTemplatesFromProperties();
    }

    public override string HelpId => "Help.36_MenuPreferences_CustomizeSoftware_PrintReport";

    private void LoadPrintTemplatesFromProperties()
    {
        // Storage is queried again on every reload, and each returned template is mapped through
        // InitializeTemplate into a fresh entry.
        var templatesFromProperties = printTemplateStorageSupport.Value.InitializeOrLoadPrintTemplatesProperty();
        TemplateList.Reset(templatesFromProperties.Select(InitializeTemplate));
    }

    private HierarchicalUIData InitializeTemplate(PrintTemplateDto printTemplate)
    {
        // Looked up once per template and captured by the edit action. If the cast gives null, the
        // edit is skipped but the modify action is still logged.
        var editTemplateCommand = GetCommand("EditTemplate");

        // The id and label come from the template, and the description holds the image decoded
        // from its serialized form. The first item edits the template and the second asks to
        // remove it.
        var templateData = new HierarchicalUIData
        {
            Id = printTemplate.Id,
            Description = ImageHelper.GetImageSource(printTemplate.ImageSerialized)!,
            Label = printTemplate.TemplateName,
            Items =
            {
                new UICommand(() =>
                {
                    ((ICommand)editTemplateCommand)?.Execute(printTemplate.Id);
                    usageLogger.Value.PreferencesTitlePageTemplateModifyAction(printTemplate.Id);
                }),
                new UICommand(() => ConfirmRemoveTemplate(printTemplate.Id))
            }
        };

        return templateData;
    }

    private void ConfirmRemoveTemplate(string templateId)
    {
        // Only "Ok" removes the template from storage and logs the deletion, and "Cancel" does
        // nothing. This method never changes TemplateList itself.
        confirmationService.Value.RequestConfirmation(
            new Dictionary<string, Action?>
            {
                ["Ok"] = () =>
                {
                    printTemplateStorageSupport.Value.RemoveTemplate(templateId);
                    usageLogger.Value.PreferencesTitlePageTemplateDeleted(templateId);
                },
                ["Cancel"] = () => { }
            },
            "String.PrintTemplateEditor.RemoveWarning.Title", "String.PrintTemplateEditor.RemoveWarning.Content",
            severity: Severity.Warning); // showIcon dropped: the service has no such option (the severity picks the dialog's look)
    }
}
