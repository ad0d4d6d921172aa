using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Converters;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal static class ClfsConfiguration
    {
        internal const LevelId DefaultSoftLevel = LevelId.Level60;
        internal const LevelId DefaultAvgLevel = LevelId.Level70;
        internal const LevelId DefaultLoudLevel = LevelId.Level80;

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
        /// Only the soft level follows the HCP preference; average and loud stay at their defaults.
        /// The order is soft, average, loud.
        /// </summary>
        internal static LevelId[] GetPreferredLevels(BusinessLogic.SessionData sessionData)
        {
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
        /// Levels whose numeric ids fall in 270 through 282 inclusive, taken from the enum at type
        /// load. Ids in that range that are not defined in the enum are not included.
        /// </summary>
        internal static LevelId[] AutomaticMandatoryLevels { get; } =
            Enum.GetValues(typeof(LevelId)).Cast<LevelId>().Where(l => (int)l >= 270 && (int)l <= 282).ToArray();

        /// <summary>
        /// Covers 270 through 290, so it includes every automatic mandatory level plus any defined
        /// level from 283 to 290.
        /// </summary>
        internal static LevelId[] MpoMeasurementLevels { get; } =
            Enum.GetValues(typeof(LevelId)).Cast<LevelId>().Where(l => (int)l >= 270 && (int)l <= 290).ToArray();

        /// <summary>
        /// Compares with the enum member name exactly and case-sensitively. A null or unknown key
        /// gives false.
        /// </summary>
        public static bool IsMpoMeasurement(string inputLevelKey)
        {
            return MpoMeasurementLevels.Any(lvl => lvl.ToString() == inputLevelKey);
        }

        public static bool IsMpoMeasurement(LevelId level)
        {
            return MpoMeasurementLevels.Contains(level);
        }
    }
}
