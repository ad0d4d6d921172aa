/*
 * Keeps technical-mode settings per fitting session and side for the UI as a singleton module.
 * Available modes and the current unpersisted choice are cached in dictionaries keyed by session
 * id, each holding a Sideable value per side. Initialize(sessionId, side) resets those caches,
 * publishes a graph-selection reset and asks the technical measurement manager to initialize. The
 * side becomes usable only when the manager's initialized event marks that session and side in
 * isInitialized; until then getters return null and setters do nothing. Changing the current
 * choice publishes refresh events, while persisting and resetting are delegated to the manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ITechnicalSettingsManager), typeof(IPhoenixModule), IsSingleton = true)]
    public class TechnicalSettingsManager : Module, ITechnicalSettingsManager
    {
        private const string TechnicalModeSortingContext = "Enum.TechnicalMode";

        /// <summary>
        /// Composite key for isInitialized; two keys are equal when both session id and side match.
        /// </summary>
        private class Key
        {
            private readonly string sessionId;
            private readonly StrictSide side;

            public Key(string sessionId, StrictSide side)
            {
                this.sessionId = sessionId;
                this.side = side;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                var k = (Key) obj;

                return string.Equals(sessionId, k.sessionId) && side == k.side;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // A null session id hashes as 0, so the hash is then just the side's integer
                    // value.
                    return ((sessionId != null ? sessionId.GetHashCode() : 0)*397) ^ (int) side;
                }
            }

            /// <summary>
            /// Formats as side then session id, for example "Right_abc".
            /// </summary>
            public override string ToString() => $"{side}_{sessionId}";
        }

        /// <summary>
        /// Plain dictionaries indexed directly by session id, so GetAvailableSettings and
        /// GetSetting need Initialize for that session to have run first.
        /// </summary>
        private readonly IDictionary<string, Sideable<TechnicalMode[]>> availableSettings = new Dictionary<string, Sideable<TechnicalMode[]>>();
        private readonly IDictionary<string, Sideable<TechnicalMode?>> currentSettings = new Dictionary<string, Sideable<TechnicalMode?>>();
        private readonly ConcurrentDictionary<Key, bool> isInitialized = new ConcurrentDictionary<Key, bool>();

        private ITechnicalMeasurementManager TechnicalMeasurementManager => technicalMeasurementsManager.Value;
        private readonly Lazy<ITechnicalMeasurementManager> technicalMeasurementsManager;
        private readonly Lazy<ISortingService> sortingService;

        [ImportingConstructor]
        public TechnicalSettingsManager(Lazy<ITechnicalMeasurementManager> technicalMeasurementsManager, Lazy<ISortingService> sortingService, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.technicalMeasurementsManager = technicalMeasurementsManager;
            this.sortingService = sortingService;
        }

        public override void Initialize()
        {
            // Initialization notices are handled on the main thread.
            SubscribeToEvent<TechnicalMeasurementInitializedEvent>(OnTechnicalMeasurementInitialized, EventThread.Mainthread);
        }

        public void Initialize(string sessionId, StrictSide side)
        {
            // Replaces the caches for both sides of the session, so cached values for the other
            // side are cleared too.
            availableSettings[sessionId] = new Sideable<TechnicalMode[]>();
            currentSettings[sessionId] = new Sideable<TechnicalMode?>();

            var settingsChangedEvent = new RestoreDefaultGraphSelectionEvent
            {
                Context = "TechnicalMeasurements"
            };
            PublishEvent(settingsChangedEvent);

            // Called last; completion arrives later through TechnicalMeasurementInitializedEvent.
            TechnicalMeasurementManager.Initialize(sessionId, side);
        }

        public TechnicalMode[] GetAvailableSettings(string sessionId, StrictSide side)
        {
            // Null means not yet loaded. Modes are fetched and sorted once per side, and an empty
            // array is cached, so it is not fetched again.
            if (availableSettings[sessionId].Value(side) == null)
            {
                var settings = TechnicalMeasurementManager.GetAvailableSettings(sessionId, side);
                var sortedSettings = sortingService.Value.Sort(TechnicalModeSortingContext, settings, setting => setting.ToModeName()).ToArray();
                availableSettings[sessionId].Assign(side, sortedSettings);
            }

            return availableSettings[sessionId].Value(side);
        }

        public TechnicalMode? GetSetting(string sessionId, StrictSide side)
        {
            // Returns null while the manager has not reported this session and side as
            // initialized.
            if (!isInitialized.ContainsKey(new Key(sessionId, side)))
            {
                return default(TechnicalMode?);
            }

            var setting = currentSettings[sessionId].Value(side);
            // With no explicit choice, the first sorted available mode is returned without being
            // stored; with no modes the result stays null.
            if (setting == null)
            {
                var availableSetttings = GetAvailableSettings(sessionId, side);
                if (availableSetttings.Any())
                {
                    setting = availableSetttings.First();
                }
            }

            return setting;
        }

        public void SetSetting(string sessionId, StrictSide side, TechnicalMode setting)
        {
            if (!isInitialized.ContainsKey(new Key(sessionId, side)))
            {
                return;
            }

            // A null current value always differs, so the first SetSetting always assigns and
            // publishes.
            if (currentSettings[sessionId].Value(side) != setting)
            {
                currentSettings[sessionId].Assign(side, (TechnicalMode?)setting);

                PublishEvents(sessionId, side);
            }
        }

        public TechnicalMode? GetPersistedSetting(string sessionId, StrictSide side)
        {
            if (!isInitialized.ContainsKey(new Key(sessionId, side)))
            {
                return default(TechnicalMode?);
            }

            // Reads the manager's stored setting, not the local unpersisted choice.
            return TechnicalMeasurementManager.GetCurrentSetting(sessionId, side);
        }

        public void PersistSetting(string sessionId, StrictSide side, TechnicalMode setting)
        {
            if (!isInitialized.ContainsKey(new Key(sessionId, side)))
            {
                return;
            }

            TechnicalMeasurementManager.PersistSetting(sessionId, side, setting);
        }

        public void Reset(string sessionId, StrictSide side)
        {
            if (!isInitialized.ContainsKey(new Key(sessionId, side)))
            {
                return;
            }            

            TechnicalMeasurementManager.Reset(sessionId, side);
        }

        public void Uninitialize(string sessionId)
        {
            // Proceeds if either side of the session was initialized.
            if (!isInitialized.ContainsKey(new Key(sessionId, StrictSide.Left)) &&
                !isInitialized.ContainsKey(new Key(sessionId, StrictSide.Right)))
            {
                return;
            }

            // Removes the cached values for both sides at once.
            availableSettings.Remove(sessionId);
            currentSettings.Remove(sessionId);

            bool val;
            isInitialized.TryRemove(new Key(sessionId, StrictSide.Left), out val);
            isInitialized.TryRemove(new Key(sessionId, StrictSide.Right), out val);
        }

        private void PublishEvents(string sessionId, StrictSide side)
        {
            // Publishes the setting change first, then a curve update for the instrument-response
            // curve only.
            var settingChangedDiagramEvent = new TechnicalSettingChangedEvent
            {
                FittingSessionId = sessionId,
                Side = side
            };

            PublishEvent(settingChangedDiagramEvent);

            var suggestDiagramUpdateEvent = new UiCurvesUpdateSuggestedEvent
            {
                FittingSessionId = sessionId,
                Side = side,
                CurvesToUpdate = new[] { UiCurveType.InstrumentResponse }
            };

            PublishEvent(suggestDiagramUpdateEvent);
        }

        private void OnTechnicalMeasurementInitialized(TechnicalMeasurementInitializedEvent e)
        {
            // Marks the pair initialized whether or not it was already present; unlike SetSetting,
            // no curve update event follows.
            isInitialized.AddOrUpdate(new Key(e.FittingSessionId, e.Side), true, (k, v) => true);

            var settingChangedEvent = new TechnicalSettingChangedEvent
            {
                FittingSessionId = e.FittingSessionId,
                Side = e.Side,
            };
            PublishEvent(settingChangedEvent);
        }
    }
}
