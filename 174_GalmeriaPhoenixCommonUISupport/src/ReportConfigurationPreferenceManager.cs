/*
 * Saves and restores the print dialog's selections as one ReportConfigurationDefaults object under
 * the Print preference category: the title page layout and check state, each report's chosen
 * option and check state, and the professional and client languages. A stored boolean flag,
 * flipped by ToggleSaveSelection, governs both directions. With the flag off, saving writes an
 * empty defaults object and loading changes nothing. Stored ids are matched back onto the given
 * commands case-insensitively, except language ids, which need an exact match.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Preferences; // was "using Preferences;", which inside CommonUI.Support finds 174's CommonUI.Support.Preferences; IPreferenceManager and PreferencePath are 172's

/// <summary>
/// Default report preference manager.
/// </summary>
public class ReportConfigurationPreferenceManager
{
    private const string PrintPreferenceCategory = "Print";
    private static readonly PreferencePath ShouldSaveSelectionPath = new()
    {
        Category = PrintPreferenceCategory,
        Element = "SaveReportSelection",
    };

    /// <summary>
    /// Public because the print template storage reads and writes the template list through this
    /// path.
    /// </summary>
    public static readonly PreferencePath TemplatePreferencePath = new()
    {
        Category = PrintPreferenceCategory,
        Element = "TemplateList",
    };

    private readonly Lazy<IPreferenceManager> preferenceManager;

    public ReportConfigurationPreferenceManager(Lazy<IPreferenceManager> preferenceManager)
    {
        this.preferenceManager = preferenceManager;
    }

    public bool ShouldSaveSelection => this.preferenceManager.Value.GetPreference<bool>(ShouldSaveSelectionPath);

    public void SaveConfigurationDefaults(
        HierarchicalUICommand titlePageList,
        IReadOnlyCollection<UICommand> reportsToSave,
        HierarchicalUICommand? professionalLanguage,
        HierarchicalUICommand? clientLanguage)
    {
        PreferencePath path = GetConfigurationDefaultsPreferencePath();
        var reportConfigurationDefaults = new ReportConfigurationDefaults();
        // With the flag off the defaults stay empty, and the write below still replaces what was
        // stored, so a save in that state clears earlier selections.
        if (this.preferenceManager.Value.GetPreference<bool>(ShouldSaveSelectionPath))
        {
            reportConfigurationDefaults.TitlePageSelectedLayoutId = titlePageList.SelectedSubcommand?.Id;
            reportConfigurationDefaults.TitlePageSelected = titlePageList.IsChecked;

            foreach (UICommand command in reportsToSave)
            {
                // Null for plain commands and for hierarchical ones without a selected option.
                string? optionId = (command as HierarchicalUICommand)?.SelectedSubcommand?.Id;

                // Do not save reports with no option selected
                if (optionId != null
                    || command.IsChecked)
                {
                    // For example, a checked plain report is kept with a null OptionId, and an
                    // unchecked report with option "A" is kept with IsChecked false. An unchecked
                    // report with no option is dropped.
                    reportConfigurationDefaults.DefaultReportsOptions.Add(
                        new DefaultReportOption
                        {
                            ReportId = command.Id,
                            OptionId = optionId,
                            IsChecked = command.IsChecked,
                        });
                }
            }

            // Only a missing language command is tolerated; a language command that is given needs
            // a selected subcommand.
            reportConfigurationDefaults.ProfessionalLanguageId = professionalLanguage?.SelectedSubcommand.Id;
            reportConfigurationDefaults.ClientLanguageId = clientLanguage?.SelectedSubcommand.Id;
        }

        this.preferenceManager.Value.SetPreference(path, reportConfigurationDefaults);
    }

    public void LoadConfigurationDefaults(
        HierarchicalUICommand titlePageList,
        IReadOnlyCollection<UICommand> reportsToLoad,
        HierarchicalUICommand? professionalLanguage,
        HierarchicalUICommand? clientLanguage)
    {
        if (!this.preferenceManager.Value.GetPreference<bool>(ShouldSaveSelectionPath))
        {
            return;
        }

        PreferencePath path = GetConfigurationDefaultsPreferencePath();

        // Nothing stored yet gives null, and the controls are left unchanged.
        var configurationDefaults = this.preferenceManager.Value.GetPreference<ReportConfigurationDefaults>(path);
        if (configurationDefaults != null)
        {
            // An empty stored layout id leaves the title page controls as they are.
            if (!string.IsNullOrEmpty(configurationDefaults.TitlePageSelectedLayoutId))
            {
                // An unknown id falls back to the first subcommand below, which then requires the
                // list to be non-empty.
                IUICommand? titleCommand = titlePageList.Subcommands.FirstOrDefault(x => string.Compare(x.Id, configurationDefaults.TitlePageSelectedLayoutId, StringComparison.OrdinalIgnoreCase) == 0);

                // If the stored layout is no longer available, default to the first option.
                titlePageList.SelectedSubcommand = titleCommand ?? titlePageList.Subcommands.First();
                // The title page counts as checked only if it was stored as checked and the chosen
                // layout has a non-empty id.
                titlePageList.IsChecked = configurationDefaults.TitlePageSelected && !string.IsNullOrEmpty(titlePageList.SelectedSubcommand?.Id);

                titlePageList.Refresh();
            }

            // Stored reports with no matching command in reportsToLoad are skipped; commands
            // without a stored entry keep their state.
            foreach (DefaultReportOption defaultReportOption in configurationDefaults.DefaultReportsOptions)
            {
                UICommand? currentReportCommand = reportsToLoad
                    .FirstOrDefault(x => string.Compare(x.Id, defaultReportOption.ReportId, StringComparison.OrdinalIgnoreCase) == 0);

                if (currentReportCommand is not null)
                {
                    if (currentReportCommand is HierarchicalUICommand hierarchicalReportCommand)
                    {
                        IUICommand? optionCommand = hierarchicalReportCommand.Subcommands.FirstOrDefault(x => string.Compare(x.Id, defaultReportOption.OptionId, StringComparison.OrdinalIgnoreCase) == 0);
                        if (optionCommand is not null)
                        {
                            optionCommand.IsChecked = true;
                        }

                        // When no subcommand matches the stored option, this sets the selection to
                        // null, clearing whatever was selected before.
                        hierarchicalReportCommand.SelectedSubcommand = optionCommand;
                    }

                    // Check state is restored for plain and hierarchical reports alike.
                    currentReportCommand.IsChecked = defaultReportOption.IsChecked;
                }
            }

            // A missing command, or an id with no exact match, keeps the current language. A found
            // language implies the command was given, which the null-forgiving access relies on.
            IUICommand? language = professionalLanguage?.Subcommands.FirstOrDefault(c => c.Id == configurationDefaults.ProfessionalLanguageId);
            if (language is not null)
            {
                professionalLanguage!.SelectedSubcommand = language;
            }

            language = clientLanguage?.Subcommands.FirstOrDefault(c => c.Id == configurationDefaults.ClientLanguageId);
            if (language is not null)
            {
                clientLanguage!.SelectedSubcommand = language;
            }
        }
    }

    public void ToggleSaveSelection()
    {
        bool originalValue = this.preferenceManager.Value.GetPreference<bool>(ShouldSaveSelectionPath);
        this.preferenceManager.Value.SetPreference(ShouldSaveSelectionPath, !originalValue);
    }

    /// <summary>
    /// Element is the class name, so renaming ReportConfigurationDefaults changes the key and
    /// previously saved defaults are no longer found.
    /// </summary>
    private static PreferencePath GetConfigurationDefaultsPreferencePath()
    {
        return new PreferencePath
        {
            Category = PrintPreferenceCategory,
            Element = nameof(ReportConfigurationDefaults),
        };
    }
}
