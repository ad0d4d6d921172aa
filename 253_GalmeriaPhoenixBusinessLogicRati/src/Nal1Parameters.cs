/*
 * Holds the inputs for INativeRationaleApi.CalculateNal1CompressionRatios, which returns one
 * double array. Values are set once in the constructor, and arrays are kept by reference without
 * copying.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public class Nal1Parameters
{
    public int NoChannels { get; }
    public double[] NalCrossoverFrequencies { get; }
    public int MicrophonePosition { get; }
    public int[] AcNal { get; }
    public int[] BcNal { get; }
    public int Limiting { get; }
    /// <summary>
    /// Kept as a separate array next to AcNal, for the opposite side.
    /// </summary>
    public int[] AcNalOpposite { get; }
    public int NrOfAids { get; }

    public Nal1Parameters(int noChannels, double[] nalCrossoverFrequencies, int microphonePosition, int[] acNal,
        int[] bcNal, int limiting, int[] acNalOpposite, int nrOfAids)
    {
        NoChannels = noChannels;
        NalCrossoverFrequencies = nalCrossoverFrequencies;
        MicrophonePosition = microphonePosition;
        AcNal = acNal;
        BcNal = bcNal;
        Limiting = limiting;
        AcNalOpposite = acNalOpposite;
        NrOfAids = nrOfAids;
    }
}
