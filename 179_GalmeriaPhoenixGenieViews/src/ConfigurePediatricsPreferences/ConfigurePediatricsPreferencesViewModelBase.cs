/*
 * Backs a pediatric preferences panel that splits ages into three groups and links preference
 * commands that depend on each other. Initialize runs the base setup, then reads the two group
 * boundaries (stored in months) as years. It then lets subclasses wire command dependencies and
 * sets ShowFeaturesPreferences by looking for feature command ids in instances 0 to 2. The
 * boundaries change either in Initialize or when a UiPreferenceAgeGroupsEditedEvent arrives, and
 * both paths notify the three header texts. Handlers kept in commandsDependencyHandlers are
 * detached on reset and on event unsubscription, and reset rebuilds them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences
{
    /// <summary>
    /// Generic view model for configure pediatrics preferences.
    /// </summary>
    public abstract class ConfigurePediatricsPreferencesViewModelBase : ResettablePreferencePanelViewModel, ILoggable
    {
        /// <summary>
        /// Resolved lazily on the first header or label read; subclasses use the same resolver for
        /// their labels.
        /// </summary>
        protected readonly Lazy<IPhoenixStringResolver> stringResolver;
        /// <summary>
        /// Subclasses fill this in ConfigureCommandsDependencies; this class only detaches every
        /// handler in it, on reset and on unsubscribe.
        /// </summary>
        protected IList<CommandsDependencyHandler> commandsDependencyHandlers = new List<CommandsDependencyHandler>();

        /// <summary>
        /// Element names of the age boundary preferences, whose values are whole months; LowerAge
        /// is read with instances "1" and "2".
        /// </summary>
        protected const string LowerAge = "LowerAgeBoundaryInMonths";
        protected const string UpperAge = "UpperAgeBoundaryInMonths";

        /// <summary>
        /// Boundary in years between the first and second groups; ageGroup2 is the boundary between
        /// the second and third groups.
        /// </summary>
        private double ageGroup1;
        private double ageGroup2;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurePediatricsPreferencesViewModelBase"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The ViewModel support.</param>
        /// <param name="preferenceManager">The preference manager.</param>
        /// <param name="stringResolver">The string resolver.</param>
        /// <param name="assemblyRegistry">The assembly registry.</param>
        /// <param name="logging">The logging support.</param>
        protected ConfigurePediatricsPreferencesViewModelBase(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPhoenixStringResolver> stringResolver, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry, ILogging logging)
            :base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            Logging = logging;
            this.stringResolver = stringResolver;
            // Yields 20 sorted values: 0, 0.5, 1, 2, ..., 18. The smallest (0) and largest (18)
            // are the outer ends of the first and third group headers.
            AgeGroupTicks = new DoubleCollection(Enumerable.Range(0, 19)
                .Select(v => (double)v)
                .Concat(new[] { 0.5 })
                .OrderBy(v => v));
        }

        /// <inheritdoc/>
        public ILogging Logging { get; }

        /// <summary>
        /// Gets the context.
        /// </summary>
        protected virtual string Context => "Standard";

        /// <summary>
        /// Gets the features commands identifiers.
        /// </summary>
        protected abstract string[] FeaturesCommandsIds { get; }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        protected abstract string GroupName { get; }

        /// <summary>
        /// Gets a value indicating whether [show features preferences].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show features preferences]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFeaturesPreferences { get; private set; }

        /// <summary>
        /// Gets the age group ticks.
        /// </summary>
        public IList<double> AgeGroupTicks { get; }

        /// <summary>
        /// Gets the first age group header.
        /// </summary>
        [LanguageChangeAware]
        public string AgeGroup1HeaderText
        {
            get
            {
                // The format takes a from and a to value; if the resolver gives null, the header
                // is null rather than a formatted string.
                var formatString = stringResolver.Value.GetString("String.Preferences.ConfigurePediatrics.AgeInYears.Group.Label.Format(From.To)");
                if (formatString == null)
                {
                    return null;
                }
                // Example: with ageGroup1 = 2.5 the arguments are 0 and 2.5, formatted with the
                // current culture's decimal separator.
                return string.Format(CultureInfo.CurrentCulture, formatString, AgeGroupTicks.Min(), ageGroup1);
            }
        }

        /// <summary>
        /// Gets the second age group header.
        /// </summary>
        [LanguageChangeAware]
        public string AgeGroup2HeaderText
        {
            get
            {
                var formatString = stringResolver.Value.GetString("String.Preferences.ConfigurePediatrics.AgeInYears.Group.Label.Format(From.To)");
                if (formatString == null)
                {
                    return null;
                }
                // The middle group runs from the first boundary to the second, so both boundaries
                // come from the stored fields.
                return string.Format(CultureInfo.CurrentCulture, formatString, ageGroup1, ageGroup2);
            }
        }

        /// <summary>
        /// Gets the third age group header.
        /// </summary>
        [LanguageChangeAware]
        public string AgeGroup3HeaderText
        {
            get
            {
                var formatString = stringResolver.Value.GetString("String.Preferences.ConfigurePediatrics.AgeInYears.Group.Label.Format(From.To)");
                if (formatString == null)
                {
                    return null;
                }
                // The last group is open up to the top tick, 18.
                return string.Format(CultureInfo.CurrentCulture, formatString, ageGroup2, AgeGroupTicks.Max());
            }
        }

        /// <inheritdoc/>
        public override string HelpId => "Help.57_Preferences_paediatric_settings";

        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();

            // Age groups are read before dependencies are wired, and the feature flag is computed
            // last, from the PreferenceCommands the base setup holds at that point.
            InitializeAgeGroups();
            ConfigureCommandsDependencies();
            ShowFeaturesPreferences = InitializePreferenceSectionFlag(FeaturesCommandsIds);
        }

        /// <inheritdoc/>
        public override void ResetToFactoryDefault()
        {
            // Old handlers are detached first so none react while the base resets values;
            // ConfigureCommandsDependencies then wires new ones against the commands as they stand
            // after the reset.
            commandsDependencyHandlers.ForEach(handler => handler.UnsubscribeFromEvents());
            base.ResetToFactoryDefault();
            ConfigureCommandsDependencies();
        }

        /// <inheritdoc/>
        protected override void AddCommands()
        {
            base.AddCommands();

            // The layout is looked up by the subclass's GroupName.
            var preferenceLayout = PreferenceManager.LoadConfiguration(GroupName);

            if (preferenceLayout == null)
            {
                this.Log().Error("Unable to load the preference configuration file for the group '{0}'", GroupName);
                // With no layout the panel keeps no commands, so InitializePreferenceSectionFlag
                // finds no key and returns false.
                PreferenceCommands.Clear();
                return;
            }

            LoadPreferenceCommandsFromLayout(preferenceLayout);
        }

        /// <inheritdoc/>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<UiPreferenceAgeGroupsEditedEvent>(OnUiPreferenceAgeGroupsEdited);
        }

        /// <inheritdoc/>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            commandsDependencyHandlers.ForEach(handler => handler.UnsubscribeFromEvents());

            UnsubscribeFromEvent<UiPreferenceAgeGroupsEditedEvent>(OnUiPreferenceAgeGroupsEdited);
        }

        private void InitializeAgeGroups()
        {
            // The stored value is an int in months, and dividing by 12.0 gives fractional years;
            // for example, 30 months becomes 2.5.
            ageGroup1 = GetPreference<int>(new PreferencePath
            {
                Category = "ConfigurePediatrics",
                Element = LowerAge,
                Instance = "1"
            }) / 12.0;

            ageGroup2 = GetPreference<int>(new PreferencePath
            {
                Category = "ConfigurePediatrics",
                Element = LowerAge,
                Instance = "2"
            }) / 12.0;

            RaiseAgeGroupTextsChanged();
        }

        private void OnUiPreferenceAgeGroupsEdited(UiPreferenceAgeGroupsEditedEvent e)
        {
            // Event values are taken without the month-to-year division used in
            // InitializeAgeGroups.
            ageGroup1 = e.AgeGroup1;
            ageGroup2 = e.AgeGroup2;

            RaiseAgeGroupTextsChanged();
        }

        /// <summary>
        /// All three headers are raised together because each boundary appears in two headers.
        /// </summary>
        private void RaiseAgeGroupTextsChanged()
        {
            RaisePropertyChanged(nameof(AgeGroup1HeaderText));
            RaisePropertyChanged(nameof(AgeGroup2HeaderText));
            RaisePropertyChanged(nameof(AgeGroup3HeaderText));
        }

        /// <summary>
        /// Configures commands dependencies.
        /// </summary>
        protected virtual void ConfigureCommandsDependencies()
        {
        }

        /// <summary>
        /// Handles the preference dependency scenario checking validity of disable feature commands.
        /// </summary>
        /// <param name="preferencesCommand">The preferences command.</param>
        protected void HandlePreferenceDependency(HierarchicalUICommand preferencesCommand)
        {
            // The return value is ignored; the call only makes the command run its enable check
            // again.
            preferencesCommand.CanExecute(null);
        }

        /// <summary>
        /// Initializes the preference section flag based on whether any of the specified feature commands exist.
        /// </summary>
        /// <param name="sectionCommandIds">The section command ids.</param>
        protected bool InitializePreferenceSectionFlag(string[] sectionCommandIds)
        {
            // Instances 0, 1 and 2 are tried in order, with every id for each instance, and the
            // method returns true at the first key found. An empty id array gives false. The key
            // is built from Element and Instance only.
            for (var instance = 0; instance <  3; instance++)
            {
                foreach (var sectionCommand in sectionCommandIds)
                {
                    var preferenceKey = GetPreferencePathKey(new PreferencePath
                    {
                        Element = sectionCommand,
                        Instance = instance.ToString()
                    });

                    if (PreferenceCommands.ContainsKey(preferenceKey))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ties a source command's Executed event to a worker call on one target hierarchical
        /// command, so running the source makes the target re-evaluate.
        /// </summary>
        protected sealed class CommandsDependencyHandler
        {
            private readonly UICommand command;
            private readonly HierarchicalUICommand hierarchicalCommand;
            private readonly EventHandler eventHandler;
            private readonly HandlerWorker worker;

            public CommandsDependencyHandler(UICommand command, HandlerWorker worker, HierarchicalUICommand hierarchicalCommand)
            {
                this.command = command;
                this.worker = worker;
                this.hierarchicalCommand = hierarchicalCommand;

                // The lambda is stored once so that UnsubscribeFromEvents removes the same
                // delegate instance that SubscribeToEvents added.
                eventHandler = (sender, args) => this.worker(this.hierarchicalCommand);
            }

            public delegate void HandlerWorker(HierarchicalUICommand hierarchicalCommand);

            public void SubscribeToEvents()
            {
                // Each call adds another handler, so calling this twice makes the worker run twice
                // per execution.
                command.Executed += eventHandler;
            }

            public void UnsubscribeFromEvents()
            {
                command.Executed -= eventHandler;
            }
        }
    }
}
