/*
 * Converts between stimulus types and signal types as a pair of extension switches. Each mapped
 * value pairs with the member of the same name, except pure tone, which pairs with the pure warble
 * tone. Unmapped values fall back without logging: stimuli become SignalType.Undefined and signals
 * become StimuliType.PureTone. The two methods are therefore inverses only for the mapped values.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class SignalTypeConverter
    {
        /// <summary>
        /// For example, StimuliType.PureTone returns PureWarbleTone, and ToStimulusType maps that
        /// back to PureTone, so every mapped stimulus survives a round trip.
        /// </summary>
        public static SignalType ToSignalType(this StimuliType stimulusType)
        {
            switch (stimulusType)
            {
                case StimuliType.AnsiS342:
                    return SignalType.AnsiS342;
                case StimuliType.PinkNoise:
                    return SignalType.PinkNoise;
                // This is the only pair whose member names differ.
                case StimuliType.PureTone:
                    return SignalType.PureWarbleTone;
                case StimuliType.WhiteNoise:
                    return SignalType.WhiteNoise;
                case StimuliType.NormalSpeech:
                    return SignalType.NormalSpeech;
                case StimuliType.LoudSpeech:
                    return SignalType.LoudSpeech;
                case StimuliType.OwnVoice:
                    return SignalType.OwnVoice;
                case StimuliType.TrafficNoise:
                    return SignalType.TrafficNoise;
                case StimuliType.ICRA:
                    return SignalType.ICRA;
                case StimuliType.IECSpeechNoise:
                    return SignalType.IECSpeechNoise;
                case StimuliType.AnsiS35:
                    return SignalType.AnsiS35;
                case StimuliType.NALSpeech:
                    return SignalType.NALSpeech;
                case StimuliType.ISTS:
                    return SignalType.ISTS;
                case StimuliType.SSound:
                    return SignalType.SSound;
                case StimuliType.SHSound:
                    return SignalType.SHSound;
                // An unmapped stimulus becomes Undefined silently, with no warning logged, unlike
                // the fallbacks in GraphTypeConverter.
                default:
                    return SignalType.Undefined;
            }
        }

        /// <summary>
        /// The cases are listed in a different order from ToSignalType but cover the same fifteen
        /// pairs. A new pair needs a case in both switches to keep round trips intact.
        /// </summary>
        public static StimuliType ToStimulusType(this SignalType signalType)
        {
            switch (signalType)
            {
                case SignalType.NormalSpeech:
                    return StimuliType.NormalSpeech;
                case SignalType.LoudSpeech:
                    return StimuliType.LoudSpeech;
                case SignalType.OwnVoice:
                    return StimuliType.OwnVoice;
                case SignalType.TrafficNoise:
                    return StimuliType.TrafficNoise;
                case SignalType.PureWarbleTone:
                    return StimuliType.PureTone;
                case SignalType.WhiteNoise:
                    return StimuliType.WhiteNoise;
                case SignalType.PinkNoise:
                    return StimuliType.PinkNoise;
                case SignalType.AnsiS342:
                    return StimuliType.AnsiS342;
                case SignalType.ICRA:
                    return StimuliType.ICRA;
                case SignalType.IECSpeechNoise:
                    return StimuliType.IECSpeechNoise;
                case SignalType.AnsiS35:
                    return StimuliType.AnsiS35;
                case SignalType.NALSpeech:
                    return StimuliType.NALSpeech;
                case SignalType.ISTS:
                    return StimuliType.ISTS;
                case SignalType.SSound:
                    return StimuliType.SSound;
                case SignalType.SHSound:
                    return StimuliType.SHSound;
                default:
                    // Undefined, or any unmapped signal, becomes the pure (warble) tone, so a round
                    // trip through Undefined does not return Undefined.
                    return StimuliType.PureTone;
            }
        }
    }
}
