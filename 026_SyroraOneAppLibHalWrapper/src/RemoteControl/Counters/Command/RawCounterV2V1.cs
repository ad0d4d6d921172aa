/*
 * Wraps a raw counter payload, a string-keyed dictionary of nested dictionaries, and exposes it as
 * typed counter values for the V2V1 HiLogs format. The constructor fixes the sampling type and
 * session offset. Every other property is computed on each read by walking the stored dictionary,
 * so repeated reads repeat the lookups. Scalar counters go through the inherited GetInnerValue,
 * while grouped counters use private helpers that open the entry's "value" sub-dictionary and
 * unbox each field as a uint.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using static Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V1;
using SamplingType = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SamplingType;
using HiLogsSamplingType = Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V1.SamplingType;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command
{
    public sealed class RawCounterV2V1 : RawCounter
    {
        public RawCounterV2V1(IDictionary<string, object> rawData, HiLogsSamplingType samplingType, int sessionsFromNow) : base(rawData)
        {
            // The HiLogs sampling type is translated once here, so any value other than Daily,
            // Weekly or Monthly fails at construction with ArgumentOutOfRangeException.
            SamplingType = samplingType switch
            {
                HiLogsSamplingType.Daily => Hal.RemoteControl.Contracts.Counters.SamplingType.Daily,
                HiLogsSamplingType.Weekly => Hal.RemoteControl.Contracts.Counters.SamplingType.Weekly,
                HiLogsSamplingType.Monthly => Hal.RemoteControl.Contracts.Counters.SamplingType.Monthly,
                _ => throw new ArgumentOutOfRangeException(nameof(samplingType), samplingType, null)
            };
            SessionsFromNow = sessionsFromNow;
        }

        public override SamplingType SamplingType { get; }
        public override int SessionsFromNow { get; }

        /// <summary>
        /// Expression-bodied, so each read repeats the lookup through the inherited GetInnerValue;
        /// the uint? result means callers have to handle null.
        /// </summary>
        public override uint? SessionCounters
            => GetInnerValue<uint>(CountersKeys.SessionCounter);

        public override uint? ChargeTime
            => GetInnerValue<uint>(CountersKeys.ChargeTime);

        public override uint? ChargeTimeRecovery
            => GetInnerValue<uint>(CountersKeys.ChargeTimeRecovery);

        public override uint? PowerOffCounter
            => GetInnerValue<uint>(CountersKeys.PowerOffCounter);

        public override uint? OnTime
            => GetInnerValue<uint>(CountersKeys.OnTime);

        public override uint? ChargeTimeIdle
            => GetInnerValue<uint>(CountersKeys.ChargeTimeIdle);

        /// <summary>
        /// OwnVoice and Environment share one nested layout read by GetLevelsCounter and differ
        /// only in the top-level key.
        /// </summary>
        public override InputLevels OwnVoice
            => GetLevelsCounter(CountersKeys.OwnVoice);

        public override InputLevels Environment
            => GetLevelsCounter(CountersKeys.Environment);

        /// <summary>
        /// Single-key groups such as this use dedicated parameterless helpers, while the level and
        /// program helpers take the top-level key as a parameter.
        /// </summary>
        public override UsageDurations UsageDurations
            => GetUsageDurations();

        public override ProgramValues VolumeOffset
            => GetProgramValues(CountersKeys.VolumeOffset);

        public override StreamingUsage StreamingUsage
            => GetStreamingUsage();

        public override ProgramValues ProgramUsage
            => GetProgramValues(CountersKeys.ProgramUsage);

        public override AttenuationValues OfbmAttenuation
            => GetOfbmAttenuation();

        public override HiTimeStamp SessionTimestamp
        {
            get
            {
                // The raw value is a uint seconds count; null passes straight through, otherwise
                // HiTimeStamp.FromHearingInstrumentTimeSeconds converts it.
                var timestamp = GetInnerValue<uint>(CountersKeys.SessionTimestamp);

                if (timestamp == null)
                    return null;

                return HiTimeStamp.FromHearingInstrumentTimeSeconds(timestamp.Value);
            }
        }

        public override PowerMgtStatus PowerMgtStatus
            => GetPowerMgtStatus();

        public override SensorFusedAudiology SensorFusedAudiology
            => GetSensorFusedAudiology();

        public override uint? WearTime
            => GetInnerValue<uint>(CountersKeys.WearTime);

        public override PrimaryAppVersion PrimaryAppVersion
            => GetPrimaryAppVersion();

        /// <summary>
        /// This variant reports a zero read-time error margin.
        /// </summary>
        public override TimeSpan MaxReadTimeError => TimeSpan.Zero;

        /// <summary>
        /// RawData[key]["value"] holds LevelLow, LevelMedium and LevelHigh entries, each itself a
        /// dictionary of three signal-noise counts.
        /// </summary>
        private InputLevels GetLevelsCounter(string key)
        {
            // The null-conditional index turns a top entry that is not a dictionary into null
            // instead of throwing, and the pattern then returns null; a "value" that is not a
            // dictionary also returns null.
            if ((RawData[key] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // Each level is resolved independently, so one malformed level gives a null InputLevel
            // inside an otherwise populated InputLevels.
            var levelLow = GetLevel(values, CountersKeys.InputLevelKeys.LevelLow);
            var levelMedium = GetLevel(values, CountersKeys.InputLevelKeys.LevelMedium);
            var levelHigh = GetLevel(values, CountersKeys.InputLevelKeys.LevelHigh);

            return new InputLevels(levelLow, levelMedium, levelHigh);
        }

        private InputLevel GetLevel(IDictionary<string, object> dictionary, string key)
        {
            // Under the IDictionary contract a missing key throws KeyNotFoundException rather than
            // yielding null, so only a present entry that is null or not a dictionary gives a null
            // level.
            if (dictionary[key] is not IDictionary<string, object> values)
                return null;

            // The as uint? conversion accepts only a boxed uint; a boxed int such as 5, a long, or
            // null all become null rather than being converted.
            var dbNoiseLow = values[CountersKeys.InputLevelKeys.SignalNoiseLow] as uint?;
            var dbNoiseMedium = values[CountersKeys.InputLevelKeys.SignalNoiseMedium] as uint?;
            var dbNoiseHigh = values[CountersKeys.InputLevelKeys.SignalNoiseHigh] as uint?;

            return new InputLevel(dbNoiseLow, dbNoiseMedium, dbNoiseHigh);
        }

        private UsageDurations GetUsageDurations()
        {
            if ((RawData[CountersKeys.UsageDuration] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // The seven buckets are read in key order and passed positionally to UsageDurations,
            // so the argument order must match its constructor.
            var lessThan05Hours = values[CountersKeys.UsageDurationKeys.LessThan05Hours] as uint?;
            var from05To2Hours = values[CountersKeys.UsageDurationKeys.From05To2Hours] as uint?;
            var from2To4Hours = values[CountersKeys.UsageDurationKeys.From2To4Hours] as uint?;
            var from4To8Hours = values[CountersKeys.UsageDurationKeys.From4To8Hours] as uint?;
            var from8To12Hours = values[CountersKeys.UsageDurationKeys.From8To12Hours] as uint?;
            var from12To20Hours = values[CountersKeys.UsageDurationKeys.From12To20Hours] as uint?;
            var moreThan20Hours = values[CountersKeys.UsageDurationKeys.MoreThan20Hours] as uint?;

            return new UsageDurations(lessThan05Hours, from05To2Hours, from2To4Hours, from4To8Hours, from8To12Hours, from12To20Hours, moreThan20Hours);
        }

        private ProgramValues GetProgramValues(string key)
        {
            if ((RawData[key] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // levelLow, levelMedium and levelHigh hold the Program1, Program2 and Program3
            // entries; with levelProgram4 they are passed positionally in program order.
            var levelLow = GetProgramValue(values, CountersKeys.ProgramKeys.Program1);
            var levelMedium = GetProgramValue(values, CountersKeys.ProgramKeys.Program2);
            var levelHigh = GetProgramValue(values, CountersKeys.ProgramKeys.Program3);
            var levelProgram4 = GetProgramValue(values, CountersKeys.ProgramKeys.Program4);

            return new ProgramValues(levelLow, levelMedium, levelHigh, levelProgram4);
        }

        private ProgramValue GetProgramValue(IDictionary<string, object> dictionary, string key)
        {
            if (dictionary[key] is not IDictionary<string, object> values)
                return null;

            // Each program entry is keyed by the same LevelLow, LevelMedium and LevelHigh keys
            // used for input levels, so InputLevelKeys is reused here.
            var levelLow = values[CountersKeys.InputLevelKeys.LevelLow] as uint?;
            var levelMedium = values[CountersKeys.InputLevelKeys.LevelMedium] as uint?;
            var levelHigh = values[CountersKeys.InputLevelKeys.LevelHigh] as uint?;

            return new ProgramValue(levelLow, levelMedium, levelHigh);
        }

        private StreamingUsage GetStreamingUsage()
        {
            if ((RawData[CountersKeys.StreamingUsage] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // The nine streaming fields are read in key order and passed positionally to
            // StreamingUsage; a field not boxed as uint arrives as null while the others still
            // fill.
            var obleAnalog = values[CountersKeys.StreamingKeys.ObleAnalog] as uint?;
            var obleMicPartner = values[CountersKeys.StreamingKeys.ObleMicPartner] as uint?;
            var obleMicTable = values[CountersKeys.StreamingKeys.ObleMicTable] as uint?;
            var obleTv = values[CountersKeys.StreamingKeys.ObleTv] as uint?;
            var obleBtPhone = values[CountersKeys.StreamingKeys.ObleBtPhone] as uint?;
            var obleBtMusic = values[CountersKeys.StreamingKeys.ObleBtMusic] as uint?;
            var ableOneWay = values[CountersKeys.StreamingKeys.AbleOneWay] as uint?;
            var ableTwoWay = values[CountersKeys.StreamingKeys.AbleTwoWay] as uint?;
            var ashaOneWay = values[CountersKeys.StreamingKeys.AshaOneWay] as uint?;

            return new StreamingUsage(obleAnalog, obleMicPartner, obleMicTable, obleTv, obleBtPhone, obleBtMusic, ableOneWay, ableTwoWay, ashaOneWay);
        }

        private AttenuationValues GetOfbmAttenuation()
        {
            if ((RawData[CountersKeys.OfbmAttenuation] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // levelLow, levelMedium and levelHigh carry the From01To03dB, From03To06dB and
            // MoreThan06dB buckets respectively, in that constructor order.
            var levelLow = values[CountersKeys.AttenuationKeys.From01To03dB] as uint?;
            var levelMedium = values[CountersKeys.AttenuationKeys.From03To06dB] as uint?;
            var levelHigh = values[CountersKeys.AttenuationKeys.MoreThan06dB] as uint?;

            return new AttenuationValues(levelLow, levelMedium, levelHigh);
        }
        private PowerMgtStatus GetPowerMgtStatus()
        {
            if ((RawData[CountersKeys.PowerMgtStatus] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // The battery, power and charging statuses are passed on as raw uint values without
            // interpretation.
            var batteryStatus = values[CountersKeys.PowerMgtStatusKeys.BatteryStatus] as uint?;
            var powerStatus = values[CountersKeys.PowerMgtStatusKeys.PowerStatus] as uint?;
            var chargingStatus = values[CountersKeys.PowerMgtStatusKeys.ChargingStatus] as uint?;

            return new PowerMgtStatus(batteryStatus, powerStatus, chargingStatus);
        }

        private SensorFusedAudiology GetSensorFusedAudiology()
        {
            if ((RawData[CountersKeys.SensorFusedAudiology] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // Only the two mode fields are read; any other keys under "value" are ignored.
            var focusMode = values[CountersKeys.SensorFusedAudiologyKeys.FocusMode] as uint?;
            var awarenessMode = values[CountersKeys.SensorFusedAudiologyKeys.AwarenessMode] as uint?;

            return new SensorFusedAudiology(focusMode, awarenessMode);
        }

        private PrimaryAppVersion GetPrimaryAppVersion()
        {
            if ((RawData[CountersKeys.PrimaryAppVersion] as IDictionary<string, object>)?["value"] is not IDictionary<string, object> values)
                return null;

            // Parts are passed on individually, so a partial version such as Major 3, Minor null,
            // Revision 1 reaches PrimaryAppVersion as is rather than being rejected.
            var major = values[CountersKeys.PrimaryAppVersionKeys.Major] as uint?;
            var minor = values[CountersKeys.PrimaryAppVersionKeys.Minor] as uint?;
            var revision = values[CountersKeys.PrimaryAppVersionKeys.Revision] as uint?;

            return new PrimaryAppVersion(major, minor, revision);
        }
    }
}
