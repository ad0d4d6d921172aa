/*
 * Holds fixed Verifit measurement settings: default soft, average and loud levels, the speech
 * stimuli offered, the MPO rationale targets, and the level sets for automatic and maximum-output
 * measurements. GetPreferredLevels combines the session's soft input level, converted through
 * VerifitConverter, with the default average and loud levels. The MPO level set is computed once
 * from the LevelId enum and is then queried by the two IsMpoMeasurement overloads, either by name
 * or by value.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Converters;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal static class ClfsConfiguration
    {
        internal const LevelId DefaultSoftLevel = LevelId.Level60;
        internal const LevelId DefaultAvgLevel = LevelId.Avg65;
        internal const LevelId DefaultLoudLevel = LevelId.Loud75;

        /// <summary>
        /// The static property returns the same array instance on every call, so writing to an
        /// element changes it for all callers.
        /// </summary>
        internal static StimulusId[] AvailableSpeechStimuliIds { get; } = new[]
        {
            StimulusId.SpeechWbCarrot,
            StimulusId.SpeechWbEar,
            StimulusId.SpeechIsts,
            StimulusId.SpeechFr,
            StimulusId.SpeechDe,
            StimulusId.SpeechEs,
            StimulusId.SpeechPtBr,
            StimulusId.SpeechCmn,
            StimulusId.SpeechYue,
            StimulusId.SpeechKo,
            StimulusId.SpeechCarrot,
            StimulusId.SpeechEar,
            StimulusId.InternallyGeneratedSpeechShapedNoise
        };

        /// <summary>
        /// The result always has three entries in soft, average, loud order. Only the soft entry
        /// depends on the session; the average and loud entries are always Avg65 and Loud75.
        /// </summary>
        internal static LevelId[] GetPreferredLevels(BusinessLogic.SessionData sessionData)
        {
            // sessionData and its HcpPreferences are dereferenced without a null check, so both
            // must be set before this is called.
            var jointSoftLevel = VerifitConverter.ConvertValueToLevelId(sessionData.HcpPreferences.RemSoftInputLevel);

            return new[]
            {
                jointSoftLevel,
                DefaultAvgLevel,
                DefaultLoudLevel
            };
        }

        internal static RationaleId[] MpoTargets { get; } = new[]
        {
            RationaleId.MpoRationale1,
            RationaleId.MpoRationale2,
            RationaleId.MpoRationale3,
            RationaleId.MpoRationale4,
            RationaleId.MpoRationale5
        };

        /// <summary>
        /// The automatic measurement always measures the average (speech-mapping) level.
        /// </summary>
        internal static LevelId[] AutomaticMandatoryLevels { get; } = { LevelId.Avg65 };

        /// <summary>
        /// The maximum-output levels: every defined level from 270 through 290.
        /// </summary>
        internal static LevelId[] MpoMeasurementLevels { get; } =
            Enum.GetValues(typeof(LevelId)).Cast<LevelId>().Where(l => (int)l >= 270 && (int)l <= 290).ToArray();

        /// <summary>
        /// Matches by enum member name, using an ordinal, case-sensitive comparison. A key must
        /// equal the text that LevelId.ToString() gives for a level in 270–290. Any other string, a
        /// differently cased name or null returns false.
        /// </summary>
        public static bool IsMpoMeasurement(string inputLevelKey)
        {
            return MpoMeasurementLevels.Any(lvl => lvl.ToString() == inputLevelKey);
        }

        /// <summary>
        /// Compares by value. A LevelId cast from a number in 270–290 that no enum member defines
        /// is not in the set, so it returns false.
        /// </summary>
        public static bool IsMpoMeasurement(LevelId level)
        {
            return MpoMeasurementLevels.Contains(level);
        }
    }
}
