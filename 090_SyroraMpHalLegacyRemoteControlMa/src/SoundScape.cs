/*
 * Classifies the sound scene; Both and NoNoiseNoSpeech are aliases sharing values with
 * SpeechInNoise and Quiet.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

public enum SoundScape
{
    Quiet,
    Noise,
    Speech,
    SpeechInNoise,
    Both = SpeechInNoise,
    NoNoiseNoSpeech = Quiet,
}
