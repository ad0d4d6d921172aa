/*
 * Chooses and switches the application's UI style among the style resources found in the given
 * resource files. Initialize must run first. It builds the list of available styles, picks the
 * current style from the saved preference or the "InstalledStyle" app setting, and registers the
 * "UiSetStyle" command. Executing that command saves the chosen style as the new preference and
 * publishes a UiStyleChangedEvent with the old and new ids. Style ids come from resource DLL names
 * through GetResourceId.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    /// <summary>
    /// Manages UI styles.
    /// </summary>
    [Export(typeof(IUiStyleManager), IsSingleton = true)]
    public class UiStyleManager : UiAppearanceManagerBase, IUiStyleManager
    {
        /// <summary>
        /// Preference key Shell/Style, under which the chosen style id is stored and read back.
        /// </summary>
        private PreferencePath StylePreferencePath { get; } = new PreferencePath
            {Category = "Shell", Element = "Style"};

        /// <summary>
        /// Initializes a new instance of the <see cref="UiStyleManager"/> class.
        /// </summary>
        /// <param name="resourceDictionaryFactory">The factory to create <see cref="ResourceDictionary"/>s.</param>
        /// <param name="commandCatalog">The command catalog.</param>
        /// <param name="preferenceManager">The preference manager.</param>
        /// <param name="eventAggregator">Event broker service.</param>
        /// <param name="queryFeatureTogglesConfiguration">The query feature toggles configuration.</param>
        [ImportingConstructor]
        public UiStyleManager(
            Lazy<IResourceDictionaryFactory> resourceDictionaryFactory,
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration)
            : base(
                resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator,
                queryFeatureTogglesConfiguration)
        {
        }

        #region IUiStyleManager Members

        /// <summary>
        /// Gets a list of the available styles.
        /// </summary>
        public IList<UiResourceInfo> AvailableStyles { get; private set; }

        /// <summary>
        /// Gets the current style.
        /// </summary>
        public UiResourceInfo CurrentStyle { get; private set; }

        /// <summary>
        /// Initializes the manager.
        /// </summary>
        /// <param name="resourceFiles">The resource files.</param>
        public void Initialize(IReadOnlyList<string> resourceFiles)
        {
            AvailableStyles = DiscoverAvailableResources(resourceFiles);
            var desiredStyle = GetPreference<string>(StylePreferencePath);

            // The app setting is consulted only when no preference is saved or the saved value is
            // empty.
            if (string.IsNullOrEmpty(desiredStyle))
            {
                //Load the style determined by the (user/machine/application) configuration
                desiredStyle = ConfigurationManager.AppSettings["InstalledStyle"];
            }

            // An exact id match wins; otherwise the first style whose id is not "Sketch" is used;
            // otherwise the first style. For example, with Sketch and Dark and no match, Dark is
            // chosen; with only Sketch, Sketch is chosen; with no styles, CurrentStyle is null.
            CurrentStyle = AvailableStyles.FirstOrDefault(s => s.Id == desiredStyle) ??
                           AvailableStyles.FirstOrDefault(s => s.Id != "Sketch") ?? (AvailableStyles.Count > 0 ? AvailableStyles[0] : null);

            // The command's parameter is the UiResourceInfo to switch to, and CanExecuteSetStyle
            // decides whether it is offered.
            var commandSetStyle = new UICommand<UiResourceInfo>(ExecuteSetStyle, CanExecuteSetStyle)
            {
                Id = "UiSetStyle"
            };
            RegisterCommand(commandSetStyle);
        }

        public override string GetResourceId(string dllName)
        {
            // The DLL name is split into tokens, and the style part of the resulting qualifier is
            // the id.
            var tokens = ParseDllName(dllName);
            var qualifier = new UiResourceQualifier(tokens);
            return qualifier.Style;
        }

        #endregion

        private void ExecuteSetStyle(UiResourceInfo styleInfo)
        {
            // A null argument leaves the current style and the preference unchanged.
            if (styleInfo == null)
            {
                return;
            }

            var previousStyle = CurrentStyle;
            CurrentStyle = styleInfo;
            // The preference is saved before the event is published, so handlers already see the
            // stored new id.
            SetPreference(StylePreferencePath, styleInfo.Id);

            PublishEvent(new UiStyleChangedEvent(previousStyle.Id, CurrentStyle.Id));
        }

        private static bool CanExecuteSetStyle(UiResourceInfo styleInfo)
        {
            // A style can be selected only when it is non-null and has a non-empty file name.
            return !string.IsNullOrEmpty(styleInfo?.FileName);
        }
    }
}
