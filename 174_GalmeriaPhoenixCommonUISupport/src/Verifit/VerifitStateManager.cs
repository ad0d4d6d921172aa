/*
 * Singleton that holds the shared Verifit state in one private VerifitState and exposes it
 * read-only through IVerifitState. The state covers selected and available input levels, sides to
 * apply, gain-limited-to-feedback flags, the measurement method and device info. Setters write
 * straight into that object. Only SetDeviceInfo also publishes an event, so other state changes
 * are seen only by reading State.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic; // Level, as IVerifitStateManager names it
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit
{
    [Export(typeof(IVerifitStateManager), IsSingleton = true)]
    internal class VerifitStateManager : IVerifitStateManager
    {
        private readonly System.Lazy<IEventAggregator> eventAggregator;
        private readonly VerifitState state;

        [ImportingConstructor]
        public VerifitStateManager(System.Lazy<IEventAggregator> eventAggregator)
        {
            state = new VerifitState();
            this.eventAggregator = eventAggregator;
        }

        public IVerifitState State => state;

        public void SetInputLevels(IEnumerable<Level> newLevels)
        {
            // Distinct is deferred, so the stored sequence reads the caller's collection each time
            // it is enumerated. A null argument throws from Distinct.
            state.SelectedInputLevels = newLevels.Distinct();
        }

        /// <summary>
        /// Maps numeric levels to level keys. 50 adds both Soft50 and Soft55, 65 adds Avg65 and 80
        /// adds Loud75. For example, [50, 80] gives Soft50, Soft55 and Loud75. Any other number is
        /// skipped, and null input leaves the selection empty.
        /// </summary>
        public void SetInputLevels(IEnumerable<int> newLevels)
        {
            var newLevelsCollection = new List<Level>();
            if (newLevels != null)
            {
                foreach (var level in newLevels)
                {
                    switch (level)
                    {
                        case 50:
                            newLevelsCollection.Add(new Level { Key = "Soft50" });
                            newLevelsCollection.Add(new Level { Key = "Soft55" });
                            break;
                        case 65:
                            newLevelsCollection.Add(new Level { Key = "Avg65" });
                            break;
                        case 80:
                            newLevelsCollection.Add(new Level { Key = "Loud75" });
                            break;
                    }
                }
            }
            // The list built here is local, so later calls cannot change it through the caller's
            // sequence.
            state.SelectedInputLevels = newLevelsCollection.Distinct();
        }

        public void SetAvailableInputLevels(IEnumerable<Level> automaticInputLevels, IEnumerable<Level> manualInputLevels)
        {
            // Both entries are replaced as given, null included. GetAllInputLevels flattens these
            // sequences and would fail on a null one.
            state.AvailableInputLevels[MeasurementType.Automatic] = automaticInputLevels;
            state.AvailableInputLevels[MeasurementType.Manual] = manualInputLevels;
        }

        public void SetSidesToApply(IEnumerable<StrictSide> sidesToApply)
        {
            state.SidesToApply = sidesToApply;
        }

        public void SetSidesWithGainLimitedToFeedback(Sideable<bool> limitedGainSides, Side side)
        {
            // Null is accepted only for Both, where it resets to a new Sideable; for one side it
            // leaves the state unchanged.
            if (limitedGainSides == null && side != Side.Both)
            {
                return;
            }
            switch (side)
            {
                // Any side other than Both, Left or Right returns without a change.
                default:
                    return;
                case Side.Both:
                    state.SidesWithGainLimitedToFeedback = limitedGainSides ?? new Sideable<bool>();
                    break;
                case Side.Left:
                    // Left and Right update one side of the existing object in place and keep the
                    // other side.
                    state.SidesWithGainLimitedToFeedback.Left = limitedGainSides.Left;
                    break;
                case Side.Right:
                    state.SidesWithGainLimitedToFeedback.Right = limitedGainSides.Right;
                    break;
            }
        }

        public void ResetGainLimitedToFeedback(Side side)
        {
            // Writes a new Sideable's default values, either for both sides or for the one side
            // given.
            SetSidesWithGainLimitedToFeedback(new Sideable<bool>(), side);
        }

        public void SetMeasurementMethod(BusinessLogic.MeasurementMethod measurementMethod)
        {
            state.MeasurementMethod = measurementMethod;
        }

        public void SetDeviceInfo(DeviceInfo deviceInfo)
        {
            state.DeviceInfo = deviceInfo;
            // The event is published after the state is updated, so a handler that reads State
            // sees the new device info.
            eventAggregator.Value.Publish(new VerifitDeviceInfoChangedEvent { NewDeviceInfo = deviceInfo });
        }

        private class VerifitState : IVerifitState
        {
            public BusinessLogic.MeasurementMethod MeasurementMethod { get; set; }
            /// <summary>
            /// Flattens the levels of every measurement type stored so far.
            /// </summary>
            public IEnumerable<Level> GetAllInputLevels => AvailableInputLevels.Values.SelectMany(x => x);

            public IEnumerable<Level> GetInputLevels(MeasurementType measurementType)
            {
                // An unset measurement type gives an empty sequence instead of throwing.
                return AvailableInputLevels.ContainsKey(measurementType) ? AvailableInputLevels[measurementType] : Enumerable.Empty<Level>();
            }

            public IEnumerable<Level> SelectedInputLevels { get; set; } = Enumerable.Empty<Level>();
            public IEnumerable<StrictSide> SidesToApply { get; set; } = Enumerable.Empty<StrictSide>();
            /// <summary>
            /// The model reads Undefined until SetDeviceInfo is called.
            /// </summary>
            public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo { Model = DeviceModel.Undefined };
            public Sideable<bool> SidesWithGainLimitedToFeedback { get; set; } = new Sideable<bool>();
            public Dictionary<MeasurementType, IEnumerable<Level>> AvailableInputLevels { get; } = new Dictionary<MeasurementType, IEnumerable<Level>>();
        }
    }
}
