/*
 * Builds one side's spoken-notification settings section from a language selector and one of two
 * level selectors, choosing the level selector once in the constructor by whether end-user
 * settings are supported. After construction, event subscription, initialization and the requery
 * handler all act on the items in Items that are IIndicatorDataItem, passing each call on to them.
 * Availability comes from isSEUSSupported or the base's IsSpokenNotificationAvailable, and
 * UpdateIsAvailable can only lower it. An instrument-settings requery for the current fitting
 * session re-initializes the child items with the current side coupling.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Facade.ConfigurationFacade;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Galmeria.Phoenix.Composition.Export(typeof(SpokenNotificationSettingsSection), IsSingleton = false)]
    public class SpokenNotificationSettingsSection : SpokenNotificationSelectionBase
    {
        #region Fields
        private IIndicatorDataItem? languageSelection;
        private IIndicatorDataItem? levelSelection;
        /// <summary>
        /// Both level selectors are always created, but only the one added to Items receives events
        /// and Initialize calls.
        /// </summary>
        private IIndicatorDataItem? levelSelectionOnSEUS;
        /// <summary>
        /// Fixed at construction; it picks the level selector and keeps the section available even
        /// when spoken notification is not.
        /// </summary>
        private readonly bool isSEUSSupported;
        #endregion Fields

        #region Constructor
        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public SpokenNotificationSettingsSection(
            bool isSEUSSupported,
            StrictSide side,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration,
            Lazy<BusinessLogic.DetectConnectManager.IConnectManager> connectManager,
            SpokenNotificationLanguageSelection.Factory languageSelectionFactory,
            SpokenNotificationOffsetLevelSelection.Factory levelSelectionFactory,
            IndicatorOptionCommand.Factory indicatorOptionCommandFactory)
            : base(
                  side,
                  fittingSupport,
                  selectionSupport,
                  spokenNotificationManager,
                  connectManager,
                  featureTogglesConfiguration,
                  eventAggregator)
        {
            this.isSEUSSupported = isSEUSSupported;

            languageSelection = languageSelectionFactory(side);
            levelSelection = levelSelectionFactory(side);
            // The as-cast gives null for any other type, so simple undo/redo is applied only when
            // the factory returns an IndicatorOptionCommand.
            levelSelectionOnSEUS = indicatorOptionCommandFactory(side, "SpokenNotificationLevel", "EndUserSettings", "Indicators", "SpokenNotification");
            (levelSelectionOnSEUS as IndicatorOptionCommand)?.UseSimpleUndoRedo();

            // The language selector goes first, then one level selector, so the section shows
            // language above level; an item that is not HierarchicalUIData is added as null.
            Items.Add(languageSelection as HierarchicalUIData);

            if (this.isSEUSSupported)
            {
                Items.Add(levelSelectionOnSEUS as HierarchicalUIData);
            }
            else
            {
                Items.Add(levelSelection as HierarchicalUIData);
            }

            this.Id = "SpokenNotification.Selector";
            LabelKey = "String.Indicators.SpokenNotification.LanguageSelector.Header";
            InfoIcon.DescriptionKey = "String.Indicators.SpokenNotification.SpokenSelector.InfoIcon.Description";
        }
        #endregion Constructor

        #region InfoIcon
        protected override string InfoIconId => "SpokenNotification.SpokenSelector.InfoIcon";

        /// <summary>
        /// The info icon is offered only while no instrument is connected on this side.
        /// </summary>
        protected override void UpdateInfoIcon()
        {
            InfoIcon.IsAvailable = !IsInstrumentConnected(Side);
        }
        #endregion InfoIcon

        #region Methods
        public override void SubscribeToEvents()
        {
            // The requery handler is registered to run on the UI thread, alongside each child
            // item's own subscriptions.
            SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested, EventThread.UIThread);
            foreach (var item in Items.OfType<IIndicatorDataItem>())
            {
                item.SubscribeToEvents();
            }
        }

        public override void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
            foreach (var item in Items.OfType<IIndicatorDataItem>())
            {
                item.UnsubscribeFromEvents();
            }
        }

        protected override void InitializeControl()
        {
            // Example: isSEUSSupported false with spoken notification unavailable hides the
            // section and skips child initialization; isSEUSSupported true always initializes and
            // shows it.
            if (!isSEUSSupported && !IsSpokenNotificationAvailable)
            {
                IsAvailable = false;
                return;
            }

            InitializeSpokenNotificationControls();
            IsAvailable = true;
            IsEnabled = true;
        }

        private void InitializeSpokenNotificationControls()
        {
            foreach (var item in Items.OfType<IIndicatorDataItem>())
            {
                item.Initialize(SideCoupling);
            }
        }

        public void UpdateIsAvailable(bool isAvailable = true)
        {
            // The caller can only narrow availability. It can never make the section available
            // when spoken notification is not, unless end-user settings are supported.
            IsAvailable = (isSEUSSupported || IsSpokenNotificationAvailable) && isAvailable;
        }

        #endregion Methods

        #region Event handling
        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent obj)
        {
            // Requeries for other fitting sessions are ignored; only the current session's id
            // triggers re-initialization.
            if (obj.FittingSessionId == FittingSupport.Value.SessionId)
            {
                InitializeSpokenNotificationControls();
            }
        }
        #endregion Event handling

        #region delegate factory declaration
        /// <summary>
        /// Callers supply only isSEUSSupported and side; the composition container fills the
        /// remaining constructor arguments.
        /// </summary>
        [ImportingFactory]
        public delegate SpokenNotificationSettingsSection Factory(bool isSEUSSupported, StrictSide side);
        #endregion
    }
}
