/*
 * Keeps the list of print templates as one array preference and offers lookup, add-or-update,
 * removal and name validation over it. Every operation starts from
 * InitializeOrLoadPrintTemplatesProperty, which reads the stored array (creating an empty one when
 * nothing is stored) and hands back a fresh list. Changes are made to that list and then written
 * back whole with SetPreference. Adding, updating and removing then publish a
 * PrintTemplateListChangedEvent naming the affected template id.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System;
using System.Collections.Generic;
using System.Linq;
using Application.ApplicationCore;
using Composition;
using Galmeria.Phoenix.CommonUI.Preferences; // was "using Preferences;", which inside CommonUI.Support finds 174's CommonUI.Support.Preferences; IPreferenceManager and PreferencePath are 172's

/// <summary>
/// Exported as a singleton, so the container shares one instance; it keeps no list of its own, so
/// each call sees the currently stored templates.
/// </summary>
[Export(typeof(IPrintTemplateStorageSupport), IsSingleton = true)]
public class PrintTemplateStorageSupport : IPrintTemplateStorageSupport
{
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<IEventAggregator> eventAggregator;

    [ImportingConstructor]
    public PrintTemplateStorageSupport(
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<IEventAggregator> eventAggregator)
    {
        this.preferenceManager = preferenceManager;
        this.eventAggregator = eventAggregator;
    }

    public IList<PrintTemplateDto> InitializeOrLoadPrintTemplatesProperty()
    {
        // A null stored value means nothing has been saved yet, so an empty array is stored and
        // read back. The result is copied into a new list, so adding or removing entries does not
        // touch the array the preference manager returned.
        return new List<PrintTemplateDto>(this.preferenceManager.Value.GetPreference<PrintTemplateDto[]>(ReportConfigurationPreferenceManager.TemplatePreferencePath) ?? this.CreatePrintTemplatesProperty());
    }

    private PrintTemplateDto[] CreatePrintTemplatesProperty()
    {
        this.preferenceManager.Value.SetPreference(ReportConfigurationPreferenceManager.TemplatePreferencePath, Array.Empty<PrintTemplateDto>());
        return this.preferenceManager.Value.GetPreference<PrintTemplateDto[]>(ReportConfigurationPreferenceManager.TemplatePreferencePath);
    }

    public PrintTemplateDto GetPrintTemplateById(string templateId)
    {
        return this.InitializeOrLoadPrintTemplatesProperty()
            .Single(d => string.CompareOrdinal(d.Id, templateId) == 0);
    }

    public void AddOrUpdatePrintTemplate(PrintTemplateDto printTemplate)
    {
        IList<PrintTemplateDto> templates = this.InitializeOrLoadPrintTemplatesProperty();
        // SingleOrDefault yields null when no id matches, and IndexOf then gives -1, which sends
        // the template to the add branch. Two stored templates with the same id make it throw.
        int index = templates.IndexOf(templates.SingleOrDefault(d => string.CompareOrdinal(d.Id, printTemplate.Id) == 0));
        bool shouldSave = false;
        if (index >= 0)
        {
            if (!printTemplate.AreValuesTheSame(templates[index]))
            {
                shouldSave = true;
                templates[index] = printTemplate;
            }
        }
        else
        {
            shouldSave = true;
            templates.Add(printTemplate);
        }

        // An existing template with identical values causes no write and no event.
        if (!shouldSave)
        {
            return;
        }

        this.preferenceManager.Value.SetPreference(ReportConfigurationPreferenceManager.TemplatePreferencePath, templates.ToArray());
        this.eventAggregator.Value.Publish(new PrintTemplateListChangedEvent { ChangedTemplates = new[] { printTemplate.Id } });
    }

    public void RemoveTemplate(string templateId)
    {
        IList<PrintTemplateDto> templates = this.InitializeOrLoadPrintTemplatesProperty();
        // Single throws when no template or several templates have this id, before anything is
        // saved or published.
        templates.Remove(templates.Single(d => d.Id == templateId));
        this.preferenceManager.Value.SetPreference(ReportConfigurationPreferenceManager.TemplatePreferencePath, templates.ToArray());
        this.eventAggregator.Value.Publish(new PrintTemplateListChangedEvent { ChangedTemplates = new[] { templateId } });
    }

    public PrintTemplateValidationResult ValidatePrintTemplate(PrintTemplateDto printTemplate)
    {
        IList<PrintTemplateDto> printTemplates = this.InitializeOrLoadPrintTemplatesProperty();
        if (string.IsNullOrEmpty(printTemplate.TemplateName))
        {
            return PrintTemplateValidationResult.TemplateNameNotFilled;
        }

        // Names are compared ordinally and case-sensitively. A match on the template's own id is
        // ignored, so resaving template Id "1" named "Plan" passes, while a different template
        // already named "Plan" returns TemplateNameAlreadyExists.
        if (printTemplates.Any(d => (d.TemplateName == printTemplate.TemplateName) && (string.CompareOrdinal(d.Id, printTemplate.Id) != 0)))
        {
            return PrintTemplateValidationResult.TemplateNameAlreadyExists;
        }

        return PrintTemplateValidationResult.Correct;
    }
}
