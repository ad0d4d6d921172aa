namespace Galmeria.Phoenix.CommonUI
{
    using System;

    using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
    using Galmeria.Phoenix.DataDictionary;

    /// <summary>
    /// Used for datalogging purposes
    /// When the user makes an action to an ISA session (playing a tone, skip a frequency etc.)
    /// an entry of this type is created to hold the information
    /// </summary>
    [PhoenixDevelop]
    [DataDictionary(Type = TypeValues.Data, DataSensitivity = Sensitivity.NonSensitiveData, Service = DataValues.Godzilla)]
    public sealed class InSituAudiometryToneStatisticsEntry
    {
        /// <summary>
        /// One entry per user action in an in-situ audiometry session. Frequency and Value are null
        /// for actions that have none.
        /// </summary>
        public InSituAudiometryToneStatisticsEntry(ToneAction action, StrictSide side, double? frequency, double? value, ToneType toneType)
        {
            this.Action = action;
            this.HiSide = side;
            this.Frequency = frequency;
            this.Value = value;
            this.ToneType = toneType;
            // The timestamp is taken at construction in local time, not UTC. Create the entry when
            // the action happens.
            this.EventOccuredAt = DateTime.Now;
        }

        [DataDictionary(ValidFrom = "21.2")]
        public DateTime EventOccuredAt { get; private set; }

        [DataDictionary(ValidFrom = "21.2")]
        public ToneAction Action { get; private set; }

        [DataDictionary(ValidFrom = "21.2")]
        public StrictSide HiSide { get; private set; }

        /// <summary>
        /// a nullable type because sometimes the event does not have an
        /// associated frequency to save
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public double? Frequency { get; private set; }

        /// <summary>
        /// a nullable type because sometimes the event does not have an
        /// associated value to save (i.e. isa start)
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public double? Value { get; private set; }

        [DataDictionary(ValidFrom = "21.2")]
        public ToneType ToneType { get; private set; }
    }
}
