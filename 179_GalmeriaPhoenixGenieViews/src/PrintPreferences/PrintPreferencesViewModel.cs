/*
 * Backs the print preferences panel, whose commands come from the "Print" configuration section.
 * Two conditions tell the panel whether the technical view's chosen input spectrum and curve type
 * work with a target. The "GraphCategory" subcommands are made to act like radio buttons, and four
 * of them are exposed as properties looked up by id. That wiring runs after the commands are
 * loaded and again after a factory reset.
 */
namespace Galmeria.Phoenix.GenieViews.PrintPreferences;

using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

using static EnumerableExtensions;

[Export(typeof(PrintPreferencesViewModel), IsSingleton = false)]
public class PrintPreferencesViewModel : ResettablePreferencePanelViewModel
{
    /// <summary>
    /// Input spectra whose selection makes InputSpectrumSupportsTarget false.
    /// </summary>
    private static readonly string[] spectrumsWithoutTarget = ["PureWarbleTone", "WhiteNoise"];
    /// <summary>
    /// Curve types that include a target; selecting one makes IsCurveTypeWithoutTarget false.
    /// </summary>
    private static readonly string[] curveTypesWithTarget = ["InsertionGainTargetAndSimulated", "Gain2ccTargetAndSimulated", "OutputInSituTargetAndSimulated", "HeadGainTargetAndSimulated", "GainSkullTargetAndSimulated", "OutputHeadTargetAndSimulated", "OutputSkullTargetAndSimulated"];

    [ImportingConstructor]
    public PrintPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry) : base(viewModelSupport, preferenceManager, assemblyRegistry)
    {
    }

    public IUICommand AudiologicalViewCommand
    {
        get => GetBackingValue<IUICommand>(nameof(AudiologicalViewCommand));
        set => SetBackingValue(value, nameof(AudiologicalViewCommand));
    }

    public IUICommand SPLogramCommand
    {
        get => GetBackingValue<IUICommand>(nameof(SPLogramCommand));
        set => SetBackingValue(value, nameof(SPLogramCommand));
    }

    public IUICommand FLogramCommand
    {
        get => GetBackingValue<IUICommand>(nameof(FLogramCommand));
        set => SetBackingValue(value, nameof(FLogramCommand));
    }

    public IUICommand TechnicalViewCommand
    {
        get => GetBackingValue<IUICommand>(nameof(TechnicalViewCommand));
        set => SetBackingValue(value, nameof(TechnicalViewCommand));
    }

    protected override void RegisterConditions()
    {
        base.RegisterConditions();

        RegisterCondition("Preferences.Print.InputSpectrumSupportsTarget", arg =>
        {
            var selectedCommand = this.PreferenceCommands?["InputSpectrum.TechnicalView"]?.SelectedSubcommand;
            // No selection counts as supporting a target, and so does a null PreferenceCommands,
            // which the null-conditional access also turns into null.
            if (selectedCommand == null)
            {
                return true;
            }

            // For example, selecting "WhiteNoise" returns false, while any spectrum not in the
            // list returns true.
            return !spectrumsWithoutTarget.Contains(selectedCommand.Id);
        });

        RegisterCondition("Preferences.Print.IsCurveTypeWithoutTarget", arg =>
        {
            var selectedCommand = this.PreferenceCommands?["CurveType.TechnicalView"]?.SelectedSubcommand;
            if (selectedCommand == null)
            {
                return true;
            }

            // For example, "HeadGainTargetAndSimulated" returns false, while a selected id outside
            // the list returns true.
            return !curveTypesWithTarget.Contains(selectedCommand.Id);
        });
    }

    protected override void AddCommands()
    {
        base.AddCommands();
        LoadPreferenceCommandsFromConfigurationFile("Print");
        InitializeCommands();
    }

    private void InitializeCommands()
    {
        // Without a "GraphCategory" entry nothing is wired, and the four view command properties
        // keep whatever they held before.
        if (!PreferenceCommands.ContainsKey("GraphCategory"))
        {
            return;
        }

        var graphCategoryCommands = PreferenceCommands["GraphCategory"];

        foreach (var command in graphCategoryCommands.Subcommands.OfType<UICommand>())
        {
            // Only the currently selected subcommand starts checked, and every subcommand gets an
            // action that makes it the selection.
            command.IsChecked = command == graphCategoryCommands.SelectedSubcommand;
            command.RegisterAction(() => SelectCommand(graphCategoryCommands, command));
        }

        // FirstOrDefault leaves a property null when no subcommand has that id.
        AudiologicalViewCommand = graphCategoryCommands.Subcommands.FirstOrDefault(cmd => cmd.Id == "AudiologicalView");
        SPLogramCommand = graphCategoryCommands.Subcommands.FirstOrDefault(cmd => cmd.Id == "SPLogram");
        FLogramCommand = graphCategoryCommands.Subcommands.FirstOrDefault(cmd => cmd.Id == "FLogram");
        TechnicalViewCommand = graphCategoryCommands.Subcommands.FirstOrDefault(cmd => cmd.Id == "TechnicalView");
    }
        
    public override string HelpId => "Help.36_MenuPreferences_CustomizeSoftware_PrintReport";

    public override void ResetToFactoryDefault()
    {
        base.ResetToFactoryDefault();
        // Runs again after the base reset so the checked states and the four properties match the
        // reset selection.
        InitializeCommands();
    }

    private static void SelectCommand(HierarchicalUICommand graphCategoryCommands, IUICommand command)
    {
        // Stores the new selection and unchecks every other subcommand, leaving the chosen
        // command's own checked state as it is.
        graphCategoryCommands.SelectedSubcommand = command;
        graphCategoryCommands.Subcommands.Where(cmd => cmd != command).ForEach(cmd => cmd.IsChecked = false);
    }
}
