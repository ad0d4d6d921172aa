/*
 * Chooses the UI layout from the screen resolution. The available layouts are the UiLayout enum
 * values, and the Default value starts as current. Initialize builds that list and registers the
 * "UiSetLayout" command. When the ResizingIoutput toggle is on, it also subscribes to
 * shell-loaded, shell-moved and display-settings events, each of which recomputes the layout.
 * Setting a different layout updates CurrentLayout and then publishes a UiLayoutChangedEvent with
 * the old and new ids. Initialize must run before the command or the events fire, since both read
 * the layout list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(typeof(IUiLayoutManager), IsSingleton = true)]
    public class UiLayoutManager : UiAppearanceManagerBase, IUiLayoutManager
    {
        /// <summary>
        /// Null until Initialize runs, and read by CanExecuteSetLayout and ApplyLayout.
        /// </summary>
        private IList<UiResourceInfo> availableLayouts;

        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration;
        private readonly Lazy<IScreenResolutionProvider> screenResolutionProvider;
        private readonly Lazy<ILogging<UiLayoutManager>> logging;
        /// <summary>
        /// Logging is optional; when it was not supplied, nothing is logged.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public UiLayoutManager(Lazy<IResourceDictionaryFactory> resourceDictionaryFactory,
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration,
            Lazy<IScreenResolutionProvider> screenResolutionProvider,
            [Instance(IsOptional = true)] Lazy<ILogging<UiLayoutManager>> logging = null)
            : base(resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator, featureTogglesConfiguration)
        {
            this.logging = logging;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
            this.screenResolutionProvider = screenResolutionProvider;
        }

        public UiResourceInfo CurrentLayout { get; private set; }

        public void Initialize()
        {
            availableLayouts = GetAvailableLayouts();
            CurrentLayout = availableLayouts.FirstOrDefault(layout => layout.IsDefault);

            // The lambda reads CurrentLayout when the command runs, not when it is created, so the
            // previous layout is always the one current at execution time.
            var command = new UICommand<UiResourceInfo>(x=>ExecuteSetLayout(x, CurrentLayout), CanExecuteSetLayout) { Id = "UiSetLayout"};
            RegisterCommand(command);

            // With the toggle off, no resolution-driven changes happen, and the layout changes
            // only through the command.
            if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ResizingIoutput))
            {
                SubscribeToEvent<ShellLoadedEvent>(OnShellLoaded);
                SubscribeToEvent<ShellLocationChangedEvent>(OnShellLocationChanged);
                SubscribeToEvent<DisplaySettingsChangedEvent>(OnDisplaySettingsChanged);
            }
        }

        public override string GetResourceId(string dllName)
        {
            throw new NotImplementedException("As 'UiLayoutManager' does not support resource discovery, it is not" +
                                              " supposed to use 'DiscoverAvailableResources' method as well as implement" +
                                              " 'GetResourceId' method.");
        }

        private IList<UiResourceInfo> GetAvailableLayouts()
        {
            var resourceIds = new List<UiResourceInfo>();

            // Enum.GetValues returns values sorted by their underlying number, so the list follows
            // enum value order. Only UiLayout.Default is flagged IsDefault.
            Enum.GetValues(typeof(UiLayout)).Cast<UiLayout>().ForEach(
                layout => resourceIds.Add(new UiResourceInfo 
                                                    { 
                                                        Id = layout.ToString(), 
                                                        IsDefault = layout == UiLayout.Default 
                                                    }));
            return resourceIds;
        }

        private void ApplyLayout(bool initialApply = false)
        {
            // A null resolution, for example when the provider cannot report one, resolves to
            // Default in GetLayout.
            var layout = GetLayout(GetEffectiveScreenResolution());

            // Matching is by id string against the enum name, which is how GetAvailableLayouts
            // built each id.
            var newLayout = availableLayouts.FirstOrDefault(l => l.Id == layout.ToString());
            
            if (newLayout != null)
            {
                Logging?.Info($"New layout: {newLayout.Id}");
                // On the first apply the previous layout is passed as null. This stops the
                // equality check from suppressing the change, so an event is published even when
                // Default is already current. In that event PreviousLayout is null.
                ExecuteSetLayout(newLayout, initialApply ? null : CurrentLayout);
            }
            else
            {
                Logging?.Info("No suitable layout found");
            }
        }

        private (int width, int height)? GetEffectiveScreenResolution()
        {
            return screenResolutionProvider.Value.GetEffectiveScreenResolution();
        }

        private UiLayout GetLayout((int width, int height)? effectiveScreenResolution)
        {
            Logging?.Info("Getting layout based on screen resolution");
            var currentLayout = UiLayout.Default;

            if (!effectiveScreenResolution.HasValue)
            {
                Logging?.Info($"Layout suitable for undefined screen resolution/scale: {currentLayout}");
                return currentLayout;
            }

            // Either dimension below the threshold is enough: 1920x1080 and 1600x900 stay Default,
            // while 1599x1200 and 1920x899 switch to Under900p.
            if (effectiveScreenResolution.Value.width < 1600 || effectiveScreenResolution.Value.height < 900)
            {
                currentLayout = UiLayout.Under900p;
            }

            Logging?.Info($"Layout suitable for screen resolution: {currentLayout}");
            return currentLayout;
        }

        private void ExecuteSetLayout(UiResourceInfo newLayoutInfo, UiResourceInfo previousLayoutInfo )
        {
            // A null or unchanged layout returns early. Repeated move events on the same screen
            // therefore publish nothing.
            if (newLayoutInfo == null
                || newLayoutInfo == previousLayoutInfo )
            {
                return;
            }

            // CurrentLayout is set before the event is published, so subscribers that read it
            // already see the new layout.
            CurrentLayout = newLayoutInfo;

            var layoutChangedEvent = new UiLayoutChangedEvent
            {
                PreviousLayout = previousLayoutInfo?.Id,
                CurrentLayout = newLayoutInfo.Id,
            };

            PublishEvent(layoutChangedEvent);
        }

        private bool CanExecuteSetLayout(UiResourceInfo layoutInfo)
        {
            // The command can run only for entries in the current list, and it throws if
            // Initialize has not run yet.
            return availableLayouts.Contains(layoutInfo);
        }

        private void OnShellLoaded(ShellLoadedEvent e)
        {
            Logging?.Info("Shell loaded, applying new layout (if applicable)");
            ApplyLayout(true);
        }

        private void OnShellLocationChanged(ShellLocationChangedEvent e)
        {
            Logging?.Info("Shell's location changed, applying new layout (if applicable)");
            ApplyLayout();
        }

        private void OnDisplaySettingsChanged(DisplaySettingsChangedEvent e)
        {
            Logging?.Info("Screen resolution changed, applying new layout (if applicable)");
            ApplyLayout();
        }
    }
}
