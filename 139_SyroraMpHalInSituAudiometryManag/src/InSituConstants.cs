namespace Syrora.MpHal.InSituAudiometryManager;
#pragma warning disable CA1812 // Internal class that is apparently never instantiated.
/// <summary>
/// Constants for InSitu.
/// </summary>
internal class InSituConstants
{
    /// <summary>
    /// Constant for the identity of the Insitu Audiometry Program.
    /// </summary>
    public const string InsituAudiometryProgram = "InSituAudiometry";
}
#pragma warning restore CA1812 // Internal class that is apparently never instantiated.
