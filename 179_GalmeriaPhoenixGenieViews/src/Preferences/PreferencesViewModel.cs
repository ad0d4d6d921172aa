/*
 * Runs a preferences dialog that builds grouped preference panels from a layout configuration
 * document plus plug-in panels registered for the preference panel region, and shows one group's
 * panels at a time. LoadPanels fills the shared groups list. SelectGroup, SelectedGroupChanged,
 * the event handlers and cleanup all read that list, and Initialize needs it filled first. Ok and
 * Cancel hand work to each panel through the dispatcher and count outstanding completions. The
 * dialog result is set only when that count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using CommonUISupport = Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(PreferencesViewModel), IsSingleton = false)]
    public class PreferencesViewModel : ViewCollectionViewModelBase
    {
        /// <summary>
        /// The dependencies are Lazy, so each service is resolved only on its first .Value access.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IViewFactoryCatalog> viewCatalog;
        private readonly Lazy<IWaitIndicator> waitIndicator;
        private readonly Lazy<CommonUISupport.IConfigurationManagerSupport> configurationManagerSupport;

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The object will be kept.")]
        [ImportingConstructor]
        public PreferencesViewModel(
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IViewFactoryCatalog> viewCatalog,
            Lazy<IWaitIndicator> waitIndicator,
            Lazy<CommonUISupport.IConfigurationManagerSupport> configurationManagerSupport,
            IViewModelSupport viewModelSupport)
            : base(viewCatalog, viewModelSupport)
        {
            this.preferenceManager = preferenceManager;
            this.viewCatalog = viewCatalog;
            this.waitIndicator = waitIndicator;
            this.configurationManagerSupport = configurationManagerSupport;

            TitleKey = "String.Preferences.Title";
            TitleFormatKey = "String.Preferences.Title.Format(TabTitle)";
            // Starts empty and is replaced in LoadPanels with one command per surviving group, so
            // Initialize selects nothing if LoadPanels has not run.
            PreferenceGroupCommands = new UICollection<IUICommand>();
        }

        /// <summary>
        /// This is a view name that Initialize compares with == against each panel's ViewName, so
        /// the match is exact and case-sensitive. AfterNewViewActivated matches names ignoring
        /// case.
        /// </summary>
        public string InitialPanel
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public UICollection<IUICommand> PreferenceGroupCommands { get; private set; }

        /// <summary>
        /// Holds the group command whose IsChecked is true. SelectGroup and AfterNewViewActivated
        /// set it.
        /// </summary>
        public IUICommand SelectedGroupCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Also held in Commands; kept separately so Refresh can reach it directly.
        /// </summary>
        public IUICommand CancelCommand { get; private set; }

        /// <summary>
        /// Set only when the ExplicitReset feature is on; otherwise it stays null and the reset
        /// command goes into Commands instead.
        /// </summary>
        public IUICommand ResetCommand { get; private set; }

        /// <summary>
        /// Stays null until LoadPanels runs, and RemoveEmptyPanels prunes it. Of the methods that
        /// read it, only IsBusy checks for null; the others throw if it is null.
        /// </summary>
        private List<PreferenceLayoutPanelGroup> groups;

        public string MessageForSelectedPanelOverlay
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public bool CanShowOverlayForSelectedPanel
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Keeps the untranslated key so OnLanguageChanged can re-localize the overlay message.
        /// </summary>
        private string messageKeyForSelectedPanelOverlay;
        /// <summary>
        /// Opened in ExecuteOk, passed to every Commit, and disposed once pendingCommits reaches
        /// zero.
        /// </summary>
        private IDisposable commitToken;

        /// <summary>
        /// Each counter starts at 1 as a guard while the loops queue work; see ExecuteOk.
        /// </summary>
        private int pendingCommits;
        private int pendingCancellations;

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Selects the first group, then, if InitialPanel names a loaded panel, switches to that
        /// panel's group and panel. For example, with InitialPanel naming a panel in the third
        /// group, the first group is selected briefly and then the third group replaces it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            IsEnabled = true;

            if (PreferenceGroupCommands.Count > 0)
            {
                SelectGroup(PreferenceGroupCommands[0].Id);
            }

            PreferenceLayoutPanel panelToDisplay = groups
                .SelectMany(g => g.Panels)
                .FirstOrDefault(p => p.ViewName == InitialPanel);

            if (panelToDisplay != null)
            {
                // First cannot fail here because panelToDisplay was taken from one of these
                // groups.
                PreferenceLayoutPanelGroup groupWithPanel = groups.First(g => g.Panels.Contains(panelToDisplay));
                SelectGroup(groupWithPanel.Id);
                SelectPanelByName(InitialPanel);
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<PreferenceCommandsRequerySuggestedEvent>(OnCommandsRequerySuggested);

            SubscribeToEvent<CommonUISupport.InstrumentActivationEvent>(OnInstrumentActivation);

            SubscribeToEvent<AfterNewViewActivated>(AfterNewViewActivated);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<PreferenceCommandsRequerySuggestedEvent>(OnCommandsRequerySuggested);

            UnsubscribeFromEvent<CommonUISupport.InstrumentActivationEvent>(OnInstrumentActivation);

            UnsubscribeFromEvent<AfterNewViewActivated>(AfterNewViewActivated);
        }

        /// <summary>
        /// Ok, Cancel and Help are always in Commands. Reset appears either in Commands or only
        /// through the ResetCommand property, depending on the feature toggle.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            Commands.Add(new UICommand(ExecuteOk, CanExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
                IsPreferred = true,
            });

            UICommand cancelCommand = new UICommand(ExecuteCancel, CanExecuteCancel)
            {
                Id = "Cancel",
                LabelKey = "String.Common.Command.Cancel.Label",
            };

            Commands.Add(cancelCommand);

            CancelCommand = cancelCommand;

            Commands.Add(new UICommand(ExecuteHelp, CanExecuteHelp)
            {
                Id = "Help",
                LabelKey = "String.Common.Command.Help.Label",
                Alignment = ButtonAlignment.Right,
            });

            bool isResetToDefaultEnabled = IsFeatureEnabled(FeatureName.ExplicitReset);

            // The third delegate, IsResetAvailable, only needs the panel to be IResettable.
            // CanExecuteReset also requires that the panel differ from its factory default.
            UICommand resetCommand = new UICommand(ExecuteReset, CanExecuteReset, IsResetAvailable)
            {
                Id = "Reset",
                LabelKey = isResetToDefaultEnabled ? "String.Preferences.Command.ResetToDefault.Label" : "String.Preferences.Command.Reset.Label",
                DescriptionKey = "String.Preferences.Command.Reset.Description",
                Alignment = ButtonAlignment.Right,
            };

            if (isResetToDefaultEnabled)
            {
                ResetCommand = resetCommand;
            }
            else
            {
                Commands.Add(resetCommand);
            }
        }

        /// <summary>
        /// Builds the panel tree from the layout document, appends unlisted plug-in panels, prunes
        /// empty ones, and returns the first group's views as the initial Panels.
        /// </summary>
        protected override IList<PhoenixViewBase> LoadPanels()
        {
            PreferenceLayoutView layoutDocument = configurationManagerSupport.Value.LoadConfigurationDocument<PreferenceLayoutView>("PreferenceLayoutView", "CommonUI");
            groups = layoutDocument.Groups;

            // Starts with every factory registered for PreferencePanelRegion. Names listed in the
            // layout are removed below, so only unlisted ones remain. For example, registered {A,
            // B, C} with a layout listing A and B leaves {C}.
            var panelNamesNotInTheLayoutFile = new HashSet<string>(viewCatalog.Value.RegisteredFactories
                .Where(s => s.Value.RegionId == "PreferencePanelRegion")
                .Select(s => s.Key));

            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                foreach (PreferenceLayoutPanel panel in group.Panels)
                {
                    // ShowMissingPanels is passed through to CreateView. Any panel whose
                    // ViewInstance is still null afterwards is dropped at the end of the group.
                    panel.CreateView(layoutDocument.ShowMissingPanels, viewCatalog.Value);
                    // The name is removed even when view creation failed, so a listed panel is
                    // never re-added as a plug-in.
                    if (!string.IsNullOrEmpty(panel.ViewName))
                    {
                        panelNamesNotInTheLayoutFile.Remove(panel.ViewName);
                    }
                }

                group.Panels.RemoveAll(p => p.ViewInstance == null);
            }

            // Runs before RemoveEmptyPanels so plug-in panels are pruned by the same rules.
            AddPlugins(panelNamesNotInTheLayoutFile);

            RemoveEmptyPanels();

            // Built after pruning, so removed groups get no command.
            PreferenceGroupCommands = ConvertGroupsToCommands(groups);

            if (groups.Count == 0)
            {
                return new UICollection<PhoenixViewBase>();
            }

            // Only panels with a view are returned; an empty layout yields an empty collection.
            return new UICollection<PhoenixViewBase>(groups[0].Panels.Where(c => c.ViewInstance is not null).Select(p => p.ViewInstance));
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            if (!string.IsNullOrWhiteSpace(messageKeyForSelectedPanelOverlay))
            {
                MessageForSelectedPanelOverlay = GetLocalizedString(messageKeyForSelectedPanelOverlay);
            }
        }

        /// <summary>
        /// Adds only when the AllowPreferencePlugIns app setting equals "true" ignoring case; a
        /// missing setting compares unequal and disables plug-ins. Panels go to the first group
        /// marked IsPluginHost, sorted with the default string comparer. If no host group exists,
        /// they are dropped.
        /// </summary>
        private void AddPlugins(IReadOnlyCollection<string> panelNamesNotInTheLayoutFile)
        {
            var allowPreferencePlugIns = string.Compare(ConfigurationManager.AppSettings["AllowPreferencePlugIns"], "true", StringComparison.OrdinalIgnoreCase) == 0;

            if (panelNamesNotInTheLayoutFile.Count > 0 && allowPreferencePlugIns)
            {
                var pluginHost = groups.FirstOrDefault(g => g.IsPluginHost);
                if (pluginHost != null)
                {
                    var sortedPanelNames = panelNamesNotInTheLayoutFile.ToList();
                    sortedPanelNames.Sort();
                    foreach (var panelName in sortedPanelNames)
                    {
                        var layoutPanel = new PreferenceLayoutPanel
                        {
                            ViewName = panelName,
                        };

                        // Plug-ins are created with ShowMissingPanels false.
                        layoutPanel.CreateView(false, viewCatalog.Value);

                        pluginHost.Panels.Add(layoutPanel);
                    }
                }
            }
        }

        /// <summary>
        /// Panels whose view model is IContentAware with HasContentToShow false are cleaned up and
        /// get a null view but stay in the list. OnInstrumentActivation can retry them later.
        /// Groups left with no views are then removed.
        /// </summary>
        private void RemoveEmptyPanels()
        {
            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                const bool removePanelWithoutContentToDisplay = true;
                if (removePanelWithoutContentToDisplay)
                {
                    group.Panels
                        .Where(p =>
                        {
                            var innerView = p.ViewInstance?.ViewModel;
                            return innerView is IContentAware { HasContentToShow: false };
                        })
                        .ToArray()
                        .ForEach(panel =>
                        {
                            panel.ViewInstance?.ViewModel?.CleanupAfterClosing();
                            panel.ViewInstance = null;
                        });
                }
            }

            // A group survives only if at least one of its panels still has a view.
            groups.RemoveAll(g => g.Panels.Count == 0 || g.Panels.All(p => p.ViewInstance == null));
        }

        /// <summary>
        /// Each command selects its own group because a foreach loop variable is captured fresh per
        /// iteration.
        /// </summary>
        private UICollection<IUICommand> ConvertGroupsToCommands(IList<PreferenceLayoutPanelGroup> preferenceGroups)
        {
            var commands = new UICollection<IUICommand>();

            foreach (PreferenceLayoutPanelGroup group in preferenceGroups)
            {
                commands.Add(new UICommand(() => SelectGroup(group.Id))
                {
                    Id = group.Id,
                    LabelKey = group.LabelKey,
                    GraphicKey = "None",
                });
            }
            return commands;
        }

        /// <summary>
        /// Every panel view model must implement IClosingAware, or the cast throws
        /// InvalidCastException. All groups and panels are emptied afterwards.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                foreach (PreferenceLayoutPanel panel in group.Panels)
                {
                    if (panel.ViewInstance?.ViewModel != null)
                    {
                        ((IClosingAware)panel.ViewInstance.ViewModel).CleanupAfterClosing();
                        panel.ViewInstance.ViewModel = null;
                    }
                }

                group.Panels.Clear();
            }

            groups.Clear();
        }

        /// <summary>
        /// Returns true as soon as the base or any panel view model reports busy. The null check
        /// covers calls made before LoadPanels has filled groups.
        /// </summary>
        public override bool IsBusy()
        {
            bool isBusy = base.IsBusy();

            if (groups != null)
            {
                foreach (PreferenceLayoutPanelGroup group in groups)
                {
                    foreach (PreferenceLayoutPanel panel in group.Panels)
                    {
                        if (panel.ViewInstance?.ViewModel != null)
                        {
                            isBusy |= ((IClosingAware)panel.ViewInstance.ViewModel).IsBusy();
                        }

                        if (isBusy)
                        {
                            return true;
                        }
                    }
                }
            }

            return isBusy;
        }

        /// <summary>
        /// Disables the dialog, shows the busy indicator and refreshes commands before committing
        /// every dirty ICommittable panel.
        /// </summary>
        private void ExecuteOk()
        {
            IsEnabled = false;
            waitIndicator.Value.SetBusy();

            Refresh();

            // This is the guard count. Commits are queued through BeginInvoke, so none can
            // complete before the loop ends. For example, two dirty panels take it from 1 to 3,
            // the guard decrement makes it 2, and two CommitCompleted calls bring it to 0 and
            // close. With no dirty panels, it goes from 1 to 0 and the dialog closes at once.
            pendingCommits = 1;
            // The scope is opened before any commit is queued, so every panel receives the same
            // token.
            commitToken = preferenceManager.Value.TransactionScope();

            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                foreach (PreferenceLayoutPanel panel in group.Panels)
                {
                    var viewModel = panel.ViewInstance?.ViewModel;

                    if (viewModel is ICommittable { IsDirty: true } committable)
                    {
                        pendingCommits++;
                        BeginInvoke(() =>
                        {
                            // The handler is subscribed before Commit, so a completion raised
                            // inside Commit is still counted.
                            committable.CommitCompleted += CommitCompleted;

                            committable.Commit(commitToken);
                        }, DispatcherPriority.Input);
                    }
                }
            }

            pendingCommits--;
            CommitAndCloseIfPossible();
        }

        /// <summary>
        /// Unsubscribing stops a later raise from this panel from decrementing the count again.
        /// </summary>
        private void CommitCompleted(object sender, EventArgs e)
        {
            ((ICommittable)sender).CommitCompleted -= CommitCompleted;
            pendingCommits--;
            CommitAndCloseIfPossible();
        }

        // Closes the dialog after all commits have completed. We are waiting for all commits to complete. Either, no
        // panel has done anything in the Commit so all the CommitCompleted events has already completed. This would be
        // detected by pendingCommits==0. Or, we are waiting for one or more to complete which would trigger events so
        // we are guaranteed to see 0.
        private void CommitAndCloseIfPossible()
        {
            if (pendingCommits == 0)
            {
                commitToken?.Dispose();

                waitIndicator.Value.ClearBusy();

                // Done at very last so we don't give the impression that we are done
                BeginInvoke(() => DialogResult = true, DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Only the selected panel's CanCommit is consulted, read through DataContext; other panels
        /// affect the result only through IsBusy.
        /// </summary>
        private bool CanExecuteOk()
        {
            if (!IsEnabled)
            {
                return false;
            }

            if (SelectedPanel?.DataContext is ICommittable committable)
            {
                return !IsBusy() && committable.CanCommit();
            }
            else
            {
                return !IsBusy();
            }
        }

        /// <summary>
        /// Mirrors ExecuteOk. Every IRegrettable panel is cancelled whether or not it changed, with
        /// the same guard count of 1.
        /// </summary>
        private void ExecuteCancel()
        {
            IsEnabled = false;
            waitIndicator.Value.SetBusy();

            Refresh();

            pendingCancellations = 1;


            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                foreach (PreferenceLayoutPanel panel in group.Panels)
                {
                    var viewModel = panel.ViewInstance?.ViewModel;

                    if (viewModel is IRegrettable regrettable)
                    {
                        pendingCancellations++;
                        BeginInvoke(() =>
                        {
                            regrettable.CancelCompleted += CancelCompleted;

                            regrettable.Cancel();
                        }, DispatcherPriority.Input);
                    }
                }
            }

            pendingCancellations--;
            CancelAndCloseIfPossible();
        }

        private void CancelCompleted(object sender, EventArgs e)
        {
            pendingCancellations--;
            CancelAndCloseIfPossible();
        }

        // Closes the dialog after all cancellations are completed. Either, no panel has done anything in the Cancel so
        // all the CancelCompleted events has already completed. This would be detected by pendingCancellations==0. Or,
        // we are waiting for one or more panels to complete which would trigger events so we are guaranteed to see 0.
        private void CancelAndCloseIfPossible()
        {
            if (pendingCancellations == 0)
            {
                waitIndicator.Value.ClearBusy();

                // Done at very last so we don't give the impression that we are done
                BeginInvoke(() => DialogResult = false, DispatcherPriority.Input);
            }
        }

        private bool CanExecuteCancel()
        {
            return IsEnabled && !IsBusy();
        }

        /// <summary>
        /// Looks up the OpenHelp command by id and passes it the selected panel's HelpId. Nothing
        /// happens if the command is absent.
        /// </summary>
        private void ExecuteHelp()
        {
            (GetCommand("OpenHelp") as ICommand)?.Execute((SelectedPanel?.ViewModel as IHelpIdProvider)?.HelpId);
        }

        /// <summary>
        /// Help is enabled only when not busy and the selected view model supplies a non-null
        /// HelpId.
        /// </summary>
        private bool CanExecuteHelp()
        {
            if (IsBusy())
            {
                return false;
            }

            string helpId = (SelectedPanel?.ViewModel as IHelpIdProvider)?.HelpId;
            return helpId != null;
        }

        /// <summary>
        /// Reset, CanExecuteReset and IsResetAvailable read the panel's DataContext, not its
        /// ViewModel.
        /// </summary>
        private void ExecuteReset()
        {
            (SelectedPanel?.DataContext as IResettable)?.ResetToFactoryDefault();
        }

        private bool CanExecuteReset()
        {
            IResettable resettable = SelectedPanel?.DataContext as IResettable;
            return resettable != null && resettable.IsDifferentFromFactoryDefault;
        }

        private bool IsResetAvailable()
        {
            return SelectedPanel?.DataContext is IResettable;
        }

        /// <summary>
        /// Checks the command whose Id matches and unchecks all others. An unknown id leaves every
        /// command unchecked and SelectedGroupCommand and Panels unchanged. With duplicate ids,
        /// each match rebuilds Panels and the last one wins.
        /// </summary>
        private void SelectGroup(string groupId)
        {
            foreach (IUICommand command in PreferenceGroupCommands)
            {
                command.IsChecked = (command.Id == groupId);

                if (command.IsChecked)
                {
                    SelectedGroupCommand = command;
                    SelectedGroupChanged();
                }
            }
        }

        /// <summary>
        /// Removes the overlay handler from every panel first, so only the currently selected panel
        /// can change CanShowOverlayForSelectedPanel.
        /// </summary>
        protected override void UpdatePanelsStatus()
        {
            base.UpdatePanelsStatus();

            UnsubscribeFromOverlayChangedEvent();

            if (SelectedPanel?.ViewModel is IOverlayTabControlContent selectedPanel)
            {
                selectedPanel.ShowOverlayChanged += OnShowOverlayChanged;
                CanShowOverlayForSelectedPanel = selectedPanel.ShowOverlay;

                messageKeyForSelectedPanelOverlay = selectedPanel.MessageKeyString;
                MessageForSelectedPanelOverlay = GetLocalizedString(messageKeyForSelectedPanelOverlay);
            }
            else
            {
                CanShowOverlayForSelectedPanel = false;
                MessageForSelectedPanelOverlay = string.Empty;
                messageKeyForSelectedPanelOverlay = string.Empty;
            }
        }

        private void UnsubscribeFromOverlayChangedEvent()
        {
            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                foreach (PreferenceLayoutPanel panel in group.Panels)
                {
                    if (panel.ViewInstance?.ViewModel is IOverlayTabControlContent panelWithOverlay)
                    {
                        panelWithOverlay.ShowOverlayChanged -= OnShowOverlayChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The sender is re-checked, so the flag follows whichever panel raised the event.
        /// </summary>
        private void OnShowOverlayChanged(object sender, EventArgs e)
        {
            if (sender is IOverlayTabControlContent panelWithOverlay)
            {
                CanShowOverlayForSelectedPanel = panelWithOverlay.ShowOverlay;
            }
        }

        /// <summary>
        /// Clears Panels first. A null command also clears SelectedPanel. An id with no matching
        /// group leaves Panels empty but SelectedPanel unchanged. Otherwise the first panel with a
        /// view is selected.
        /// </summary>
        private void SelectedGroupChanged()
        {
            Panels.Clear();

            if (SelectedGroupCommand == null)
            {
                SelectedPanel = null;
                return;
            }

            PreferenceLayoutPanelGroup selectedGroup = groups.FirstOrDefault(g => g.Id == SelectedGroupCommand.Id);
            if (selectedGroup == null)
            {
                return;
            }

            var panels = new UICollection<PhoenixViewBase>(selectedGroup.Panels.Where(c => c.ViewInstance is not null).Select(p => p.ViewInstance));
            Panels.AddRange(panels);

            if (Panels.Count > 0)
            {
                SelectedPanel = Panels[0];
            }
        }

        /// <summary>
        /// Refreshes every dialog command when any panel signals that its command state may have
        /// changed.
        /// </summary>
        private void OnCommandsRequerySuggested(PreferenceCommandsRequerySuggestedEvent e)
        {
            Commands.ForEach(c => c.Refresh());
        }

        /// <summary>
        /// Reloads the layout document only for ShowMissingPanels, retries CreateView for panels
        /// that still have no view, including those nulled by RemoveEmptyPanels, then prunes again.
        /// Groups removed earlier are not revisited.
        /// </summary>
        private void OnInstrumentActivation(CommonUISupport.InstrumentActivationEvent e)
        {
            PreferenceLayoutView layoutDocument = configurationManagerSupport.Value.LoadConfigurationDocument<PreferenceLayoutView>("PreferenceLayoutView", "CommonUI");
            foreach (PreferenceLayoutPanelGroup group in groups)
            {
                // Create any panels that have not been created yet
                foreach (PreferenceLayoutPanel panel in group.Panels.Where(p => p.ViewInstance is null))
                {
                    panel.CreateView(layoutDocument.ShowMissingPanels, viewCatalog.Value);
                }
            }

            RemoveEmptyPanels();
        }

        /// <summary>
        /// Takes the last entry of ApplicationState as a view name and finds the first panel
        /// matching it ignoring case. For example, state ending in "units" selects the panel named
        /// "Units". The first match ends the search even if that panel has no view.
        /// </summary>
        private void AfterNewViewActivated(AfterNewViewActivated e)
        {
            if ((e.ApplicationState?.Length ?? 0) == 0)
            {
                return;
            }
            string viewName = e.ApplicationState?.Last();

            foreach (var group in groups)
            {
                PreferenceLayoutPanel panel = group.Panels.FirstOrDefault(p => string.Equals(p.ViewName, viewName, StringComparison.OrdinalIgnoreCase));
                if (panel != null)
                {
                    if (panel.ViewInstance != null)
                    {
                        // Executing the group command runs SelectGroup, which rebuilds Panels and
                        // selects the first panel. The next line then overrides that with the
                        // requested panel.
                        SelectedGroupCommand = PreferenceGroupCommands.First(x => x.Id == group.Id);
                        ((ICommand)SelectedGroupCommand).Execute(null);
                        SelectedPanel = panel.ViewInstance;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Called right after IsEnabled is set to false in Ok and Cancel. CancelCommand is also in
        /// Commands, so it is refreshed twice.
        /// </summary>
        private void Refresh()
        {
            CancelCommand?.Refresh();

            Commands.ForEach(c => c.Refresh());
        }
    }
}
