namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Represents the curves used for Audiological Curve Configuration Preference page.
/// </summary>
public enum SignalType
{
    /// <summary>
    /// The undefined curve.
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// The normal speach curve.
    /// </summary>
    NormalSpeech = 1,

    /// <summary>
    /// The Loud Speech curve.
    /// </summary>
    LoudSpeech = 2,

    /// <summary>
    /// The Own Voice curve.
    /// </summary>
    OwnVoice = 3,

    /// <summary>
    /// The Traffic Noise curve.
    /// </summary>
    TrafficNoise = 4,

    /// <summary>
    /// The Pure Warble curve.
    /// </summary>
    PureWarbleTone = 5,

    /// <summary>
    /// The White Noise curve.
    /// </summary>
    WhiteNoise = 6,

    /// <summary>
    /// The Pink Noise curve.
    /// </summary>
    PinkNoise = 7,

    /// <summary>
    /// The American National Standards Institute's (ANSI) S342 curve.
    /// </summary>
    AnsiS342 = 8,

    /// <summary>
    /// The International Collegium of Rehabilitative Audiology (ICRA) curve.
    /// </summary>
    ICRA = 9,

    /// <summary>
    /// The International Electrotechnical Commissions speech noise curve.
    /// </summary>
    IECSpeechNoise = 10,

    /// <summary>
    /// The American National Standards Institute's (ANSI) S35 curve.
    /// </summary>
    AnsiS35 = 11,

    /// <summary>
    /// The NAL (Australian National Acoustic Laboratories) speech weighting curve.
    /// </summary>
    NALSpeech = 12,

    /// <summary>
    /// International Speech Test Signal (ISTS) is defined in the ISO/TR 12133 standard.
    /// </summary>
    ISTS = 13,

    /// <summary>
    /// Signal Sound for Verification Outside Phonetic Field (s-sound curve).
    /// </summary>
    SSound = 14,

    /// <summary>
    /// Signal Sound for Verification Outside Phonetic Field (sh-sound curve).
    /// </summary>
    SHSound = 15
}
