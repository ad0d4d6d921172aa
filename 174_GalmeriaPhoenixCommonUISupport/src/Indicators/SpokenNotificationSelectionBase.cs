/*
 * Builds a per-side list control of spoken-notification values. Derived classes supply the hooks
 * GetSupportedValues, GetSelectedValue, SetValue and, optionally, TryInsertNotAvailable.
 * Initialize rebuilds the items, picks the selected item, and then lets the derived class adjust
 * the info icon. After SubscribeToEvents, settings-changed events for this session, id and side
 * move the selection without calling SetValue again. Connection status is read from the connect
 * manager for derived classes that depend on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    public abstract class SpokenNotificationSelectionBase : HierarchicalUIData, IIndicatorDataItem
    {
        public StrictSide Side { get; private set; }

        public SideCouplingData SideCoupling { get; private set; }

        protected Lazy<IFittingSupport> FittingSupport { get; private set; }

        protected Lazy<ISelectionSupport> SelectionSupport { get; private set; }

        protected Lazy<ISpokenNotificationManager> SpokenNotificationManager { get; private set; }

        protected Lazy<IConnectManager> ConnectManager { get; private set; }

        protected Lazy<IQueryFeatureTogglesConfiguration> FeatureTogglesConfiguration { get; private set; }

        /// <summary>
        /// An instrument must be present on this side, and the manager must report spoken
        /// notifications as available for the session and side.
        /// </summary>
        protected virtual bool IsSpokenNotificationAvailable => SelectionSupport.Value.HasInstrument(Side)
                                                                && SpokenNotificationManager.Value.IsSpokenNotificationAvailable(FittingSupport.Value.SessionId, Side);

        protected SpokenNotificationSelectionBase(
            StrictSide side,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            Lazy<IConnectManager> connectManager,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration,
            Lazy<IEventAggregator> eventAggregator)
            : base(eventAggregator)
        {
            Side = side;
            FittingSupport = fittingSupport;
            SelectionSupport = selectionSupport;
            SpokenNotificationManager = spokenNotificationManager;
            ConnectManager = connectManager;
            FeatureTogglesConfiguration = featureTogglesConfiguration;

            // InfoIconId is virtual and is read here from the base constructor. A derived override
            // takes effect only if it does not depend on fields set in the derived constructor.
            this.CreateInfoIcon();
        }

        public void Initialize()
        {
            InitializeControl();
            UpdateInfoIcon();
        }

        public void Initialize(SideCouplingData sideCouplingData)
        {
            // The coupling is stored before Initialize so that SetValue, which derived classes
            // use, can see it.
            SideCoupling = sideCouplingData;
            Initialize();
        }

        protected virtual string InfoIconId { get; }

        public HierarchicalUIData InfoIcon { get; set; }

        private void CreateInfoIcon()
        {
            InfoIcon = new HierarchicalUIData()
            {
                Id = this.InfoIconId,
                IsAvailable = true,
                IsEnabled = true,
            };
        }

        protected virtual void UpdateInfoIcon()
        {
            InfoIcon.IsAvailable = false;
        }

        public virtual void SubscribeToEvents()
        {
            SubscribeToEvent<SpokenNotificationSettingsChangedEvent>(OnSpokenNotificationSettingsChanged, EventThread.CurrentThread);
        }

        public virtual void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<SpokenNotificationSettingsChangedEvent>(OnSpokenNotificationSettingsChanged);
        }

        public string IndicatorLabel()
        {
            return Label;
        }

        private void OnSpokenNotificationSettingsChanged(SpokenNotificationSettingsChangedEvent e)
        {
            if (IsControlAvailable(e))
            {
                // First throws if no item has the event's value as its Id. The selection is
                // assigned directly, and item commands are not invoked.
                SelectedItem = Items.First(x => x.Id == e.SelectedValue);
            }
        }

        private bool IsControlAvailable(SpokenNotificationSettingsChangedEvent e)
        {
            // The event is applied only when the control is shown and enabled and the event
            // matches this control's fitting session, Id and Side. Events for the other side or
            // for another list are ignored.
            return IsAvailable &&
                   IsEnabled &&
                   (e.FittingSessionId == FittingSupport.Value.SessionId) &&
                   (e.Id == Id) &&
                   (e.Side == Side);
        }

        protected virtual void InitializeControl()
        {
            if (!IsSpokenNotificationAvailable)
            {
                IsAvailable = false;
                return;
            }

            Items.Clear();

            string selectedValue = GetSelectedValue();
            // Each value becomes a command whose label key joins the control Id and the value. For
            // example, Id "SpokenNotification.Language" and value "en" give
            // "String.Indicators.SpokenNotification.Language.en".
            List<UICommand> controlCommands = GetSupportedValues().Select(value => new { value, labelKey = $"String.Indicators.{Id}.{value}" })
                .Select(a => new UICommand(() =>
                {
                    // Choosing the entry that is already selected does nothing, so SetValue runs
                    // only on an actual change.
                    if (this.SelectedItem?.Id != a.value)
                        this.SetValue(a.value);

                })
                {
                    Id = a.value,
                    LabelKey = a.labelKey,
                }).ToList();

            // The hook runs before the commands are added to Items, so any entry it inserts
            // appears in the list in its inserted position.
            string notAvailableExtraItem = TryInsertNotAvailable(selectedValue, controlCommands);

            Items.AddRange(controlCommands);

            // With no current value the list is still shown but disabled, and nothing is selected.
            if (string.IsNullOrEmpty(selectedValue))
            {
                SelectedItem = null;
                IsAvailable = true;
                IsEnabled = false;
                return;
            }

            SelectedItem = GetSelectedLanguageDataItem(notAvailableExtraItem, selectedValue);
            IsAvailable = true;
            IsEnabled = true;
        }

        private UIDataItem GetSelectedLanguageDataItem(string notAvailableExtraItem, string selectedValue)
        {
            if (!string.IsNullOrEmpty(notAvailableExtraItem))
            {
                // When an extra entry was inserted, it is selected. Single requires exactly one
                // item with that id.
                return Items.Single(item => item.Id == notAvailableExtraItem);
            }

            var item = Items.SingleOrDefault(item => item.Id == selectedValue);
            if (item == null)
            {
                // If the full value has no exact match, only its part before the first hyphen is
                // tried. For example, "de-CH" falls back to an item with id "de". If both fail,
                // null is returned and nothing is selected.
                var languageCode = selectedValue.Split('-').FirstOrDefault();
                item = Items.SingleOrDefault(item => item.Id == languageCode);
            }

            return item;
        }

        protected virtual string TryInsertNotAvailable(string selectedValue, IList<UICommand> controlCommands)
        {
            return null;
        }

        protected virtual IEnumerable<string> GetSupportedValues()
        {
            return null; // Used by derived classes.
        }

        protected virtual void SetValue(string value)
        {
            // Used by derived classes.
        }

        protected virtual string GetSelectedValue()
        {
            return null; // Used by derived classes.
        }

        protected bool IsInstrumentConnected(StrictSide side)
        {
            Sideable<ConnectInfo> connectInfo = ConnectManager.Value.GetConnectInfo(FittingSupport.Value.SessionId);
            // The side's presence is checked before Value(side) is read, so a side missing from
            // the connect info counts as not connected.
            return connectInfo.HasSide(side) && connectInfo.Value(side).ConnectionStatus == InstrumentConnectionStatus.Connected;
        }
    }
}
