/*
 * Stimulus numbers 0 to 15; the speech signals take 1 to 13, with Mpo at 11 between them.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum StimulusId
    {
        Undefined = 0,
        SpeechWbCarrot = 1,
        SpeechWbEar = 2,
        SpeechIsts = 3,
        SpeechFr = 4,
        SpeechDe = 5,
        SpeechEs = 6,
        SpeechPtBr = 7,
        SpeechCmn = 8,
        SpeechYue = 9,
        SpeechKo = 10,
        Mpo = 11,
        SpeechCarrot = 12,
        SpeechEar = 13,
        /// <summary>
        /// From here the names are aliases of 1 to 13, so Noise continues explicitly at 14.
        /// </summary>
        Carrots = SpeechWbCarrot,
        EAR = SpeechWbEar,
        ISTS = SpeechIsts,
        French = SpeechFr,
        German = SpeechDe,
        Spanish = SpeechEs,
        Portuguese = SpeechPtBr,
        SimplifiedMandarin = SpeechCmn,
        TraditionalCantonese = SpeechYue,
        Korean = SpeechKo,
        MPO = Mpo,
        KairaCarrots = SpeechCarrot,
        KairaEAR = SpeechEar,
        Noise = 14,
        InternallyGeneratedSpeechShapedNoise = 15
    }
}
