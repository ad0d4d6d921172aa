/*
 * Backs the pediatric general settings preferences page and keeps two age-group boundaries, held
 * in years, in step with month-based preference commands. After Initialize or a factory reset,
 * ConfigureAgeGroups reads each group's lower age in months and assigns the year values through
 * the setters. Each setter stores the value, selects the matching upper and lower boundary
 * subcommands, and publishes both values in an event. It then refreshes the affected header texts.
 * The page also records whether its buttons-and-indicators section should be shown.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Math = System.Math;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences;

[Export(typeof(PediatricGeneralSettingsPreferencesViewModel), IsSingleton = false)]
public class PediatricGeneralSettingsPreferencesViewModel : ConfigurePediatricsPreferencesViewModelBase
{
    private readonly string[] buttonsAndIndicatorsCommandsIds = { "VolumeControl" };

    [ImportingConstructor]
    public PediatricGeneralSettingsPreferencesViewModel(
        IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager,
        Lazy<IPhoenixStringResolver> stringResolver, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry,
        [Instance(IsOptional = true)] Lazy<ILogging<PediatricGeneralSettingsPreferencesViewModel>> logging = null)
        : base(viewModelSupport, preferenceManager, stringResolver, assemblyRegistry, logging?.Value)
    {
        // Fixed year limits for the two values; they are get-only and set only here.
        AgeGroup1Minimum = 0.5;
        AgeGroup1Maximum = 13;

        AgeGroup2Minimum = 3;
        AgeGroup2Maximum = 15;
    }

    protected override string GroupName => "ConfigurePediatrics";

    protected override string[] FeaturesCommandsIds => new[] { "SpatialNoiseReduction" };

    public double AgeGroup1Minimum { get; }
    public double AgeGroup1Maximum { get; }

    public double AgeGroup2Minimum { get; }
    public double AgeGroup2Maximum { get; }

    public double AgeGroup1Value
    {
        get => GetBackingValue<double>(nameof(AgeGroup1Value));

        set
        {
            // Stored first because the change handler's published event reads AgeGroup1Value back.
            SetBackingValue(value, nameof(AgeGroup1Value));
            OnAgeGroup1ValueChanged(value);
            // This boundary ends group 1 and starts group 2, so both headers are refreshed.
            RaisePropertyChanged(nameof(AgeGroup1HeaderText), nameof(AgeGroup1Value));
            RaisePropertyChanged(nameof(AgeGroup2HeaderText), nameof(AgeGroup1Value));
        }
    }

    public double AgeGroup2Value
    {
        get => GetBackingValue<double>(nameof(AgeGroup2Value));

        set
        {
            SetBackingValue(value, nameof(AgeGroup2Value));
            OnAgeGroup2ValueChanged(value);
            // This boundary ends group 2 and starts group 3, so both headers are refreshed.
            RaisePropertyChanged(nameof(AgeGroup2HeaderText), nameof(AgeGroup2Value));
            RaisePropertyChanged(nameof(AgeGroup3HeaderText), nameof(AgeGroup2Value));
        }
    }

    public bool ShowButtonsAndIndicatorsPreferences { get; private set; }

    public override void Initialize()
    {
        base.Initialize();
        ConfigureAgeGroups();

        ShowButtonsAndIndicatorsPreferences = InitializePreferenceSectionFlag(buttonsAndIndicatorsCommandsIds);
    }

    public override void ResetToFactoryDefault()
    {
        base.ResetToFactoryDefault();
        // A reset can change the stored lower ages, so the year values and boundary commands are
        // derived again.
        ConfigureAgeGroups();
    }

    private void ConfigureAgeGroups()
    {
        var ageGroup1LowerYears =
            GetPreference<int>(new PreferencePath { Category = GroupName, Element = LowerAge, Instance = "1" });
        var ageGroup2LowerYears =
            GetPreference<int>(new PreferencePath { Category = GroupName, Element = LowerAge, Instance = "2" });

        // Stored ages are months and 12d avoids integer division, e.g. 30 months gives 2.5 years.
        // Each assignment runs its setter, so two events are published here. The first carries the
        // new group 1 value with the old group 2 value.
        AgeGroup1Value = ageGroup1LowerYears / 12d;
        AgeGroup2Value = ageGroup2LowerYears / 12d;
    }

    private void OnAgeGroup1ValueChanged(double newValue)
    {
        // Update the preference boundaries for the pediatric age selections
        var ageGroup1UpperBoundAgeSelectionCommand = PreferenceCommands["UpperAgeBoundaryInMonths.0"];
        // Suffix .0 is group 1 and .1 is group 2; group 1's upper bound and group 2's lower bound
        // meet at the new value.
        var ageGroup2LowerBoundAgeSelectionCommand = PreferenceCommands["LowerAgeBoundaryInMonths.1"];

        UpdatePreferenceRangesBoundaries(newValue, ageGroup1UpperBoundAgeSelectionCommand,
            ageGroup2LowerBoundAgeSelectionCommand);

        PublishAgeGroupsChanged();
    }

    private void OnAgeGroup2ValueChanged(double newValue)
    {
        // Update the preference boundaries for the pediatric age selections
        var ageGroup2UpperBoundAgeSelectionCommand = PreferenceCommands["UpperAgeBoundaryInMonths.1"];
        var ageGroup3LowerBoundAgeSelectionCommand = PreferenceCommands["LowerAgeBoundaryInMonths.2"];

        UpdatePreferenceRangesBoundaries(newValue, ageGroup2UpperBoundAgeSelectionCommand,
            ageGroup3LowerBoundAgeSelectionCommand);

        PublishAgeGroupsChanged();
    }

    private static void UpdatePreferenceRangesBoundaries(double newValueYears,
        HierarchicalUICommand upperCommand, HierarchicalUICommand lowerCommand)
    {
        // Ranges (for upper and lower bounds) are defined in months
        var newAgeInMonthsUpperBounds = Math.Round((newValueYears * 12) - 1, 0)
            .ToString(System.Globalization.CultureInfo.CurrentCulture);
        // Example: 2.5 years gives an upper bound of 29 and a lower bound of 30, so one group ends
        // at month 29 and the next starts at month 30. Both are formatted as strings in the
        // current culture so they can be compared with subcommand Ids.
        var newAgeInMonthsLowerBounds = Math.Round(newValueYears * 12, 0)
            .ToString(System.Globalization.CultureInfo.CurrentCulture);

        // Ranges may not exist (possible after resetting factory defaults), so check

        // By selecting the command with specific target age group, the preferences may be adjusted
        var ageGroup1UpperBoundAgeSelectionCommand =
            upperCommand?.Subcommands.SingleOrDefault(c => c.Id == newAgeInMonthsUpperBounds);

        // SingleOrDefault yields null when no Id matches and throws if more than one does.
        var ageGroup2LowerBoundAgeSelectionCommand =
            lowerCommand?.Subcommands.SingleOrDefault(c => c.Id == newAgeInMonthsLowerBounds);

        // A null command is skipped, so a missing boundary leaves that preference unchanged.
        ageGroup1UpperBoundAgeSelectionCommand?.Execute(null);
        ageGroup2LowerBoundAgeSelectionCommand?.Execute(null);
    }

    /// <summary>
    /// Both values go out whenever either one changes, so listeners always receive the pair.
    /// </summary>
    private void PublishAgeGroupsChanged() => PublishEvent(
        new UiPreferenceAgeGroupsEditedEvent { AgeGroup1 = AgeGroup1Value, AgeGroup2 = AgeGroup2Value });
}
