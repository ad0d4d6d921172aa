/*
 * Intermediate base for advanced navigator pediatric panels whose preferences and strings are
 * keyed by Context. It supplies the five feature command ids that set ShowFeaturesPreferences,
 * feature and tab labels built from GroupName and Context, and two named conditions that read the
 * NoiseReduction and DirectionalityOpenSoundNavigator preferences. For each of the three instances
 * it wires dependency handlers so that running a noise reduction or directionality subcommand
 * makes the dependent commands of the same instance re-check whether they can execute. Preference
 * paths and option label keys include Context, so subclasses with another Context read their own
 * preferences and strings.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
// using Prism.Mvvm;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences
{
    /// <summary>
    /// Base class of view models for configure pediatrics preferences.
    /// </summary>
    public abstract class PediatricAdvancedNavigatorPreferencesViewModelBase : ConfigurePediatricsPreferencesViewModelBase
    {
        /// <summary>
        /// The string key resolved into TabLabel during Initialize.
        /// </summary>
        protected abstract string TabLabelKey { get; }

        protected PediatricAdvancedNavigatorPreferencesViewModelBase(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPhoenixStringResolver> stringResolver, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry, ILogging logging)
            : base(viewModelSupport, preferenceManager, stringResolver, assemblyRegistry, logging)
        {
        }

        /// <summary>
        /// A new array is built on each read; the base Initialize passes it to
        /// InitializePreferenceSectionFlag.
        /// </summary>
        protected override string[] FeaturesCommandsIds => new [] { "DirectionalityOpenSoundNavigator", "DirectionalityLevel", "NoiseReduction", "NoiseReductionAtLowExternalSoundLevel", "NoiseReductionAtHighExternalSoundLevel" };

        /// <summary>
        /// Gets the directionality label.
        /// </summary>
        [LanguageChangeAware]
        public string DirectionalityLabel => GetFeatureLabel("Directionality");

        /// <summary>
        /// Gets the noise management label.
        /// </summary>
        [LanguageChangeAware]
        public string NoiseManagementLabel => GetFeatureLabel("NoiseManagement");

        /// <summary>
        /// Gets the noise reduction at low external sound level label.
        /// </summary>
        [LanguageChangeAware]
        public string NoiseReductionAtLowExternalSoundLevelLabel => GetFeatureLabel("NoiseReductionAtLowExternalSoundLevel");

        /// <summary>
        /// Gets the noise reduction at high external sound level label.
        /// </summary>
        [LanguageChangeAware]
        public string NoiseReductionAtHighExternalSoundLevelLabel => GetFeatureLabel("NoiseReductionAtHighExternalSoundLevel");

        /// <summary>
        /// Gets the directionality level label.
        /// </summary>
        [LanguageChangeAware]
        public virtual string DirectionalityLevelLabel => GetFeatureLabel("DirectionalityLevel");

        /// <summary>
        /// Gets or sets the Navigator settings command tab label.
        /// </summary>
        public string TabLabel
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show comment].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show comment]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowComment
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            base.Initialize();
            // The tab label is set only after the base setup has finished.
            UpdateTabLabel();
        }

        [LanguageChangeAware]
        protected void UpdateTabLabel()
        {
            // Reads the key from the subclass through the shared string resolver.
            TabLabel = stringResolver.Value.GetString(TabLabelKey);
        }

        /// <inheritdoc/>
        protected override void RegisterConditions()
        {
            base.RegisterConditions();

            // The argument is expected to be a PreferencePath; if it is anything else, the cast
            // gives null and every copied field is null. The condition reads NoiseReduction for
            // the same instance, category and context as the command asking.
            RegisterCondition($"Preferences.{GroupName}.NoiseReduction", arg =>
            {
                var preferencePath = arg as PreferencePath;

                var noiseReductionPath = new PreferencePath
                {
                    Element = "NoiseReduction",
                    Instance = preferencePath?.Instance,
                    Category = preferencePath?.Category,
                    Context = preferencePath?.Context
                };

                return GetPreference<bool>(noiseReductionPath);
            });

            RegisterCondition($"Preferences.{GroupName}.OpenSoundNavigator", arg =>
            {
                var preferencePath = arg as PreferencePath;

                var directionalityPath = new PreferencePath
                {
                    Element = "DirectionalityOpenSoundNavigator",
                    Instance = preferencePath?.Instance,
                    Category = preferencePath?.Category,
                    Context = preferencePath?.Context
                };
                // Directionality is read from the same instance, category and context as the noise
                // reduction value below.
                var directionality = GetPreference<DirectionalityType>(directionalityPath);

                var noiseReductionPath = new PreferencePath
                {
                    Element = "NoiseReduction",
                    Instance = preferencePath?.Instance,
                    Category = preferencePath?.Category,
                    Context = preferencePath?.Context
                };
                var noiseReduction = GetPreference<bool>(noiseReductionPath);

                // The non-short-circuit | evaluates both sides; the result is true if
                // directionality is OpenAutomatic or noise reduction is on. For example, another
                // directionality with noise reduction on gives true.
                return (directionality == DirectionalityType.OpenAutomatic) | noiseReduction;
            });
        }

        /// <inheritdoc/>
        protected override void ConfigureCommandsDependencies()
        {
            // Three instances, 0 to 2, the same range the base scans for the feature flag; keys
            // take the form "Element.instance", such as "NoiseReduction.0".
            const int iterations = 3;

            for (var instance = 0; instance < iterations; instance++)
            {
                var noiseReductionCommand = PreferenceCommands[$"NoiseReduction.{instance}"];
                var noiseReductionSimpleCommand = PreferenceCommands[$"NoiseReductionAtLowExternalSoundLevel.{instance}"];
                var noiseReductionComplexCommand = PreferenceCommands[$"NoiseReductionAtHighExternalSoundLevel.{instance}"];
                var directionalityCommand = PreferenceCommands[$"DirectionalityOpenSoundNavigator.{instance}"];
                // The result is discarded; the directionality command is checked once before any
                // handler is wired.
                directionalityCommand.CanExecute(null);

                var directionalityLevelCommand = PreferenceCommands[$"DirectionalityLevel.{instance}"];

                // Each noise reduction option gets three handlers, so selecting it makes the
                // low-level, high-level and directionality level commands of this instance
                // re-check.
                noiseReductionCommand.Subcommands.ForEach(subcommand =>
                {
                    var noiseReductionSubcommand = subcommand as UICommand;

                    var noiseReductionSimpleCommandsDependencyHandler = new CommandsDependencyHandler(noiseReductionSubcommand, HandlePreferenceDependency, noiseReductionSimpleCommand);
                    noiseReductionSimpleCommandsDependencyHandler.SubscribeToEvents();
                    commandsDependencyHandlers.Add(noiseReductionSimpleCommandsDependencyHandler);

                    var noiseReductionComplexCommandsDependencyHandler = new CommandsDependencyHandler(noiseReductionSubcommand, HandlePreferenceDependency, noiseReductionComplexCommand);
                    noiseReductionComplexCommandsDependencyHandler.SubscribeToEvents();
                    commandsDependencyHandlers.Add(noiseReductionComplexCommandsDependencyHandler);

                    var directionalityLevelCommandsDependencyHandler = new CommandsDependencyHandler(noiseReductionSubcommand, HandlePreferenceDependency, directionalityLevelCommand);
                    directionalityLevelCommandsDependencyHandler.SubscribeToEvents();
                    commandsDependencyHandlers.Add(directionalityLevelCommandsDependencyHandler);
                });

                // Directionality options only affect the directionality level command.
                directionalityCommand.Subcommands.ForEach(subcommand =>
                {
                    var directionalitySubcommand = subcommand as UICommand;

                    var directionalityLevelCommandsDependencyHandler = new CommandsDependencyHandler(directionalitySubcommand, HandlePreferenceDependency, directionalityLevelCommand);
                    directionalityLevelCommandsDependencyHandler.SubscribeToEvents();
                    commandsDependencyHandlers.Add(directionalityLevelCommandsDependencyHandler);
                });

                // These initial checks bring the dependent commands in line with the stored values
                // before any subcommand is run.
                HandlePreferenceDependency(noiseReductionSimpleCommand);
                HandlePreferenceDependency(noiseReductionComplexCommand);
                HandlePreferenceDependency(directionalityLevelCommand);
            }
        }

        /// <summary>
        /// Context is added to the path, so for example the "Standard" and "Dnn" panels read
        /// separate values for the same element.
        /// </summary>
        protected override PreferencePath GetPreferencePath(string category, PreferenceElement preferenceElement)
        {
            return new PreferencePath
            {
                Category = category,
                Context = Context,
                Element = preferenceElement.Id,
                Instance = preferenceElement.Instance
            };
        }

        protected override string GetOptionLabelKey(PreferencePath preferencePath, PreferenceElement preferenceElement, PreferenceOption preferenceOption)
        {
            // The element part of the key is prefixed with Context; for example, Context "Dnn" and
            // element "NoiseReduction" give "Dnn.NoiseReduction" as the second format argument.
            return string.Format(
                CultureInfo.InvariantCulture,
                CommandLabelKeyFormat,
                preferencePath.Category,
                $"{Context}.{preferenceElement.Id}",
                preferenceElement.Instance,
                preferenceOption.Id);
        }

        public string GetFeatureLabel(string featureName)
        {
            // Example: GroupName "ConfigureDnnPediatrics", Context "Dnn" and feature
            // "Directionality" give
            // "String.Preferences.ConfigureDnnPediatrics.Features.Dnn.Directionality.Label".
            return stringResolver.Value.GetString($"String.Preferences.{GroupName}.Features.{Context}.{featureName}.Label");
        }
    }
}
