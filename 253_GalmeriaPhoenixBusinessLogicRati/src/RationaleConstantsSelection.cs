namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

/// <summary>
/// Groups the constant settings embedded in NalNl2RationaleTargetParams. Integer codes, frequency
/// arrays and the speech spectrum and level are fixed at construction and exposed read-only.
/// NalCrossoverFrequencies also appears in Nal1Parameters, so the two can be built from the same
/// array. Arrays are held by reference, so mutating the source array changes what these properties
/// return.
/// </summary>
public class RationaleConstantsSelection
{    
    public int CompSpeed { get; }
    public double[] NalCrossoverFrequencies { get; }
    public int Selection { get; }
    public int WideBandCompressionThreshold { get; }
    public int AidType { get; }
    public int MicrophonePosition { get; }
    public int MpoType { get; }
    public int Limiting { get; }
    public double[] RationaleFrequencies { get; }
    public double[] SpeechSpectrum { get; }
    public double SpeechLevel { get; }

    public RationaleConstantsSelection(int compSpeed, double[] nalCrossoverFrequencies, int selection, int wideBandCompressionThreshold, int aidType, int microphonePosition, int mpoType, int limiting, double[] rationaleFrequencies, double[] speechSpectrum, double speechLevel)
    {        
        CompSpeed = compSpeed;
        NalCrossoverFrequencies = nalCrossoverFrequencies;
        Selection = selection;
        WideBandCompressionThreshold = wideBandCompressionThreshold;
        AidType = aidType;
        MicrophonePosition = microphonePosition;
        MpoType = mpoType;
        Limiting = limiting;
        RationaleFrequencies = rationaleFrequencies;
        SpeechSpectrum = speechSpectrum;
        SpeechLevel = speechLevel;
    }
}
