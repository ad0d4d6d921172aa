/*
 * Wraps one raw counter record from the hearing-instrument log service, a nested string-to-object
 * dictionary, behind the RawCounter contract. The constructor passes the dictionary to the base
 * class and fixes the sampling type and session offset. Every other counter is an
 * expression-bodied property, so each read goes back to RawData through GetInnerValue or one of
 * the private builders. Each builder looks up the counter's entry, takes its "value"
 * sub-dictionary, and turns each known sub-key into a uint? field of a contract object.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using static Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0;
using System.Collections.Generic;
using SamplingType = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SamplingType;
using CountersKeys = Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0.CountersKeys;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command
{
    public sealed class RawCounterV2V0 : RawCounter
    {
        /// <summary>
        /// The global:: name marks the log service's own SamplingType, keeping it apart from the
        /// SamplingType alias declared in the usings.
        /// </summary>
        public RawCounterV2V0(IDictionary<string, object> rawData, global::Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0.SamplingType samplingType, int sessionsFromNow) : base(rawData)
        {
            // Only Hourly, Daily and Weekly are mapped. For example, a service value of Daily
            // becomes SamplingType.Daily, while any other value, including an undefined cast
            // integer, throws ArgumentOutOfRangeException from the constructor.
            SamplingType = samplingType switch
            {
                global::Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0.SamplingType.Hourly => SamplingType.Hourly,
                global::Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0.SamplingType.Daily => SamplingType.Daily,
                global::Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0.SamplingType.Weekly => SamplingType.Weekly,
                _ => throw new System.ArgumentOutOfRangeException(nameof(samplingType), samplingType, null)
            };
            SessionsFromNow = sessionsFromNow;
        }

        public override SamplingType SamplingType { get; }
        public override int SessionsFromNow { get; }
        /// <summary>
        /// The six scalar counters go through the base helper with a uint type argument and nothing
        /// is cached here, so each access queries RawData again.
        /// </summary>
        public override uint? SessionCounters => GetInnerValue<uint>(CountersKeys.SessionCounter);
        public override uint? ChargeTime => GetInnerValue<uint>(CountersKeys.ChargeTime);
        public override uint? ChargeTimeRecovery => GetInnerValue<uint>(CountersKeys.ChargeTimeRecovery);
        public override uint? PowerOffCounter => GetInnerValue<uint>(CountersKeys.PowerOffCounter);
        public override uint? OnTime => GetInnerValue<uint>(CountersKeys.OnTime);
        public override uint? ChargeTimeIdle => GetInnerValue<uint>(CountersKeys.ChargeTimeIdle);
        /// <summary>
        /// OwnVoice and Environment share one parser and differ only in their top-level key.
        /// </summary>
        public override InputLevels OwnVoice => GetLevelsCounter(CountersKeys.OwnVoice);
        public override InputLevels Environment => GetLevelsCounter(CountersKeys.Environment);
        public override UsageDurations UsageDurations => GetUsageDurations();
        public override ProgramValues VolumeOffset => GetProgramValues(CountersKeys.VolumeOffset);
        public override StreamingUsage StreamingUsage => GetStreamingUsage();
        public override ProgramValues ProgramUsage => GetProgramValues(CountersKeys.ProgramUsage);
        public override AttenuationValues OfbmAttenuation => GetOfbmAttenuation();

        /// <summary>
        /// A present value, say 3600, is passed to HiTimeStamp.FromHearingInstrumentTimeSeconds.
        /// When the helper yields null, the property is null too.
        /// </summary>
        public override HiTimeStamp? SessionTimestamp =>
            GetInnerValue<uint>(CountersKeys.SessionTimestamp) is { } sessionSeconds
                ? HiTimeStamp.FromHearingInstrumentTimeSeconds(sessionSeconds)
                : null;

        /// <summary>
        /// This class never reads these four counters from RawData, so they are always null
        /// whatever the record holds.
        /// </summary>
        public override PowerMgtStatus? PowerMgtStatus => null;
        public override SensorFusedAudiology? SensorFusedAudiology => null;
        public override uint? WearTime => null;
        public override PrimaryAppVersion? PrimaryAppVersion => null;
        /// <summary>
        /// A fixed 15-minute tolerance that does not depend on the record or the sampling type.
        /// </summary>
        public override System.TimeSpan MaxReadTimeError => System.TimeSpan.FromMinutes(15);

        private InputLevels? GetLevelsCounter(string key)
        {
            // The ?. ends the chain with null when the top-level entry is not a dictionary. When
            // it is a dictionary, it must hold a "value" key, because that lookup uses the
            // indexer.
            var dictionary =
                (RawData[key] as IDictionary<string, object>)?["value"] as IDictionary<string, object>;
            if (dictionary is null) return null;

            var lowLevel = GetLevel(dictionary, CountersKeys.InputLevelKeys.LevelLow);
            var mediumLevel = GetLevel(dictionary, CountersKeys.InputLevelKeys.LevelMedium);
            var highLevel = GetLevel(dictionary, CountersKeys.InputLevelKeys.LevelHigh);

            return new InputLevels(lowLevel, mediumLevel, highLevel);
        }

        private InputLevel? GetLevel(IDictionary<string, object> dictionary, string key)
        {
            // A level entry that is not itself a dictionary becomes a null level inside an
            // InputLevels that is still built.
            if (dictionary[key] is not IDictionary<string, object> levelDictionary) return null;

            // as uint? accepts only a boxed uint: a boxed 7u gives 7, while a boxed int 7 or a
            // string gives null. The producer must therefore store these counts as uint.
            var low = levelDictionary[CountersKeys.InputLevelKeys.SignalNoiseLow] as uint?;
            var medium = levelDictionary[CountersKeys.InputLevelKeys.SignalNoiseMedium] as uint?;
            var high = levelDictionary[CountersKeys.InputLevelKeys.SignalNoiseHigh] as uint?;

            return new InputLevel(low, medium, high);
        }

        /// <summary>
        /// The seven usage buckets come from the UsageDuration entry's "value" dictionary. Every
        /// bucket key must be present, and a non-uint value becomes a null bucket.
        /// </summary>
        private UsageDurations? GetUsageDurations()
        {
            var dictionary =
                (RawData[CountersKeys.UsageDuration] as IDictionary<string, object>)?["value"] as IDictionary<string, object>;
            if (dictionary is null) return null;

            var lessThan05Hours = dictionary[CountersKeys.UsageDurationKeys.LessThan05Hours] as uint?;
            var from05To2Hours = dictionary[CountersKeys.UsageDurationKeys.From05To2Hours] as uint?;
            var from2To4Hours = dictionary[CountersKeys.UsageDurationKeys.From2To4Hours] as uint?;
            var from4To8Hours = dictionary[CountersKeys.UsageDurationKeys.From4To8Hours] as uint?;
            var from8To12Hours = dictionary[CountersKeys.UsageDurationKeys.From8To12Hours] as uint?;
            var from12To20Hours = dictionary[CountersKeys.UsageDurationKeys.From12To20Hours] as uint?;
            var moreThan20Hours = dictionary[CountersKeys.UsageDurationKeys.MoreThan20Hours] as uint?;

            return new UsageDurations(lessThan05Hours, from05To2Hours, from2To4Hours, from4To8Hours, from8To12Hours,
                from12To20Hours, moreThan20Hours);
        }

        /// <summary>
        /// VolumeOffset and ProgramUsage both use this method. It reads programs 1 to 4, and
        /// GetProgramValue parses each one's dictionary.
        /// </summary>
        private ProgramValues? GetProgramValues(string key)
        {
            var dictionary =
                (RawData[key] as IDictionary<string, object>)?["value"] as IDictionary<string, object>;
            if (dictionary is null) return null;

            var program1 = GetProgramValue(dictionary, CountersKeys.ProgramKeys.Program1);
            var program2 = GetProgramValue(dictionary, CountersKeys.ProgramKeys.Program2);
            var program3 = GetProgramValue(dictionary, CountersKeys.ProgramKeys.Program3);
            var program4 = GetProgramValue(dictionary, CountersKeys.ProgramKeys.Program4);

            return new ProgramValues(program1, program2, program3, program4);
        }

        private ProgramValue? GetProgramValue(IDictionary<string, object> dictionary, string key)
        {
            if (dictionary[key] is not IDictionary<string, object> programDictionary) return null;

            // Program entries reuse the input-level key names LevelLow, LevelMedium and LevelHigh,
            // so each program dictionary must be keyed like an input-level dictionary.
            var levelLow = programDictionary[CountersKeys.InputLevelKeys.LevelLow] as uint?;
            var levelMedium = programDictionary[CountersKeys.InputLevelKeys.LevelMedium] as uint?;
            var levelHigh = programDictionary[CountersKeys.InputLevelKeys.LevelHigh] as uint?;

            return new ProgramValue(levelLow, levelMedium, levelHigh);
        }

        /// <summary>
        /// The nine per-source streaming counts follow the same rule as the other builders: the key
        /// must exist, and the value is kept only if it is a boxed uint.
        /// </summary>
        private StreamingUsage? GetStreamingUsage()
        {
            var dictionary =
                (RawData[CountersKeys.StreamingUsage] as IDictionary<string, object>)?["value"] as IDictionary<string, object>;
            if (dictionary is null) return null;

            var obleAnalog = dictionary[CountersKeys.StreamingKeys.ObleAnalog] as uint?;
            var obleMicPartner = dictionary[CountersKeys.StreamingKeys.ObleMicPartner] as uint?;
            var obleMicTable = dictionary[CountersKeys.StreamingKeys.ObleMicTable] as uint?;
            var obleTv = dictionary[CountersKeys.StreamingKeys.ObleTv] as uint?;
            var obleBtPhone = dictionary[CountersKeys.StreamingKeys.ObleBtPhone] as uint?;
            var obleBtMusic = dictionary[CountersKeys.StreamingKeys.ObleBtMusic] as uint?;
            var ableOneWay = dictionary[CountersKeys.StreamingKeys.AbleOneWay] as uint?;
            var ableTwoWay = dictionary[CountersKeys.StreamingKeys.AbleTwoWay] as uint?;
            var ashaOneWay = dictionary[CountersKeys.StreamingKeys.AshaOneWay] as uint?;

            return new StreamingUsage(obleAnalog, obleMicPartner, obleMicTable, obleTv, obleBtPhone, obleBtMusic,
                ableOneWay, ableTwoWay, ashaOneWay);
        }

        /// <summary>
        /// The three attenuation ranges are read from the OfbmAttenuation entry. The whole result
        /// is null when that entry or its "value" is not a dictionary.
        /// </summary>
        private AttenuationValues? GetOfbmAttenuation()
        {
            var dictionary =
                (RawData[CountersKeys.OfbmAttenuation] as IDictionary<string, object>)?["value"] as IDictionary<string, object>;
            if (dictionary is null) return null;

            var from01To03dB = dictionary[CountersKeys.AttenuationKeys.From01To03dB] as uint?;
            var from03To06dB = dictionary[CountersKeys.AttenuationKeys.From03To06dB] as uint?;
            var moreThan06dB = dictionary[CountersKeys.AttenuationKeys.MoreThan06dB] as uint?;

            return new AttenuationValues(from01To03dB, from03To06dB, moreThan06dB);
        }
    }
}
