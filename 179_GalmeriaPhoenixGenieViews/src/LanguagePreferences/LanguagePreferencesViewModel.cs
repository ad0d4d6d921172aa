/*
 * Drives the language preference panel. AddCommands builds one hierarchical command whose
 * subcommands each switch the UI locale through the shared "UiSetLocale" command, and it records
 * how to switch back to the locale that was current at that time. Initialize snapshots the current
 * locale, and Cancel compares against that snapshot to either finish at once or revert and wait.
 * The ApplicationLanguageChangedEvent handler ends both paths: it completes a pending cancel, or
 * else clears the wait indicator that was set when a locale was chosen.
 */
namespace Galmeria.Phoenix.GenieViews.LanguagePreferences
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Shell;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration;

    [Export(typeof(LanguagePreferencesViewModel), IsSingleton = false)]
    public class LanguagePreferencesViewModel : PreferencePanelViewModelBase
    {
        /// <summary>
        /// Context key passed to the sorting service when ordering the available locales.
        /// </summary>
        private const string LocalesSortingContext = "Locales";

        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IUiResourceManager> uiResourceManager;
        private readonly Lazy<IWaitIndicator> waitIndicator;
        /// <summary>
        /// Locale current when Initialize ran; Cancel compares against it to decide whether
        /// anything must be undone.
        /// </summary>
        private UiResourceInfo initialLocale;
        /// <summary>
        /// Assigned in AddCommands; re-executes the locale command with the locale that was current
        /// while the subcommands were built.
        /// </summary>
        private Action revertLanguageSelection;
        /// <summary>
        /// Set by Cancel and cleared by Initialize; while set, IsBusy returns true and the
        /// language-changed handler completes the cancel instead of clearing the wait indicator.
        /// </summary>
        private bool pendingCancel;

        [ImportingConstructor]
        public LanguagePreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<ISortingService> sortingService, Lazy<IUiResourceManager> uiResourceManager, Lazy<IWaitIndicator> waitIndicator, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.sortingService = sortingService;
            this.uiResourceManager = uiResourceManager;
            this.waitIndicator = waitIndicator;
        }

        public override void Cancel()
        {
            this.pendingCancel = true;

            // If nothing was changed, cancellation can be shortcutted
            if (this.uiResourceManager.Value.CurrentLocale.Equals(this.initialLocale))
            {
                this.CompleteCancel();
                return;
            }

            // A locale change happened, so switch back; the resulting
            // ApplicationLanguageChangedEvent reaches OnApplicationLanguageChangedEvent, which
            // completes the cancel because pendingCancel is set.
            this.revertLanguageSelection();
        }

        public override bool IsBusy()
        {
            return this.pendingCancel;
        }

        public override void Initialize()
        {
            base.Initialize();

            this.pendingCancel = false;
            this.initialLocale = this.uiResourceManager.Value.CurrentLocale;

            // Locale options are disabled while the "IsInSituAudiometryViewActive" condition
            // evaluates true.
            this.OptionsEnabled = !this.EvaluateCondition("IsInSituAudiometryViewActive", false);
        }

        public bool OptionsEnabled
        {
            get { return this.GetBackingValue<bool>(); }
            set { this.SetBackingValue(value); }
        }

        // Transpose from vertical to horizontal ordering
        private List<UiResourceInfo> Transposition(List<UiResourceInfo> source)
        {
            // Reorders items for a three-column grid filled row by row, so reading down each
            // column keeps the sorted order. With 7 items, rows = 3 and destination has 9 slots;
            // item i goes to (i / 3) + (i % 3) * 3, giving rows [s0 s3 s6], [s1 s4 -], [s2 s5 -].
            // Unfilled slots stay null.
            var rows = (int)Math.Ceiling(source.Count / 3.0);
            var destination = new UiResourceInfo[rows * 3];
            for (var i = 0; i < source.Count; i++)
            {
                destination[(i / rows) + ((i % rows) * 3)] = source[i];
            }

            return destination.ToList();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            var command = new HierarchicalUICommand();
            var localeCommand = this.GetCommand("UiSetLocale");

            // Sorting is required here for localization since supported strings are in English
            var culture = Thread.CurrentThread.CurrentCulture;
            // The caller's culture, saved above, is restored once sorting and transposition are
            // done.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var availableLocales = this.sortingService.Value.Sort(LocalesSortingContext, this.uiResourceManager.Value.AvailableLocales, null, ri => ri.DisplayName, true).ToList();

            // Unique sorting for full-screen languages menu
            if (this.IsFeatureEnabled(FeatureToggles.FeatureName.MenuHomeRedesign))
            {
                availableLocales = this.Transposition(availableLocales);
            }

            Thread.CurrentThread.CurrentCulture = culture;

            foreach (var locale in availableLocales)
            {
                var selectedLocale = locale;

                // Null entries come from unused Transposition slots; a placeholder whose
                // predicates return false keeps the grid positions aligned.
                if (this.IsFeatureEnabled(FeatureToggles.FeatureName.MenuHomeRedesign) && selectedLocale == null)
                {
                    var dummyCommand = new UICommand(() => { }, () => false, () => false) { Id = "dummy", Label = "dummy", Description = "dummy" }; // placeholder command instead of empty one
                    command.Subcommands.Add(dummyCommand);
                    continue;
                }

                var subcommand = new UICommand(
                    () =>
                    {
                        // Deferred at Background dispatcher priority; when the chosen locale is
                        // not already current, the wait indicator is set busy before switching,
                        // and OnApplicationLanguageChangedEvent clears it.
                        this.BeginInvoke(
                            () =>
                            {
                                if (selectedLocale != this.uiResourceManager.Value.CurrentLocale)
                                {
                                    this.waitIndicator.Value.SetBusy();
                                    localeCommand.Execute(selectedLocale);
                                }
                            },
                            System.Windows.Threading.DispatcherPriority.Background);
                    },
                    () => localeCommand.CanExecute(selectedLocale))
                    {
                        Id = locale.Id,
                        Label = locale.DisplayName,
                        Description = locale.Description
                    };

                // The entry matching the current locale's Id becomes the target that Cancel
                // switches back to.
                if (subcommand.Id == this.uiResourceManager.Value.CurrentLocale.Id)
                {
                    UICommand commandUndo = new UICommand(
                        () =>
                        {
                            localeCommand.Execute(selectedLocale);
                        },
                        () => true)
                    {
                        Label = locale.DisplayName,
                        Id = locale.Id
                    };
                    // Runs localeCommand with the selectedLocale captured for this entry.
                    this.revertLanguageSelection = () =>
                    {
                        commandUndo.Execute(selectedLocale);
                    };
                }

                command.Subcommands.Add(subcommand);
            }

            // Marks the current locale's entry as selected, or null when no Id matches.
            command.SelectedSubcommand = command.Subcommands.FirstOrDefault(c => c.Id == this.uiResourceManager.Value.CurrentLocale.Id);
            this.PreferenceCommands["Language"] = command;
        }

        private void OnApplicationLanguageChangedEvent(ApplicationLanguageChangedEvent e)
        {
            // A cancel-triggered revert has finished, so complete the cancel rather than only
            // clearing busy.
            if (this.pendingCancel)
            {
                this.CompleteCancel();
                return;
            }

            this.waitIndicator.Value.ClearBusy();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<ApplicationLanguageChangedEvent>(this.OnApplicationLanguageChangedEvent, EventThread.CallingThreadBlocking);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<ApplicationLanguageChangedEvent>(this.OnApplicationLanguageChangedEvent);
        }

        public override string HelpId { get { return "Help.33_MenuPreferences_SelectLanguage"; } }
    }
}
