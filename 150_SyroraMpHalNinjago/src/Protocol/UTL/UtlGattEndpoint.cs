namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Members after Transport take implicit values 1, 2 and 3, so reordering them changes their
/// numbers.
/// </summary>
internal enum UtlGattEndpoint
{
    // Transport layer
    Transport            = 0,

    // Adaptation layer, loopbacks
    AdaptationLoopbackToSo,
    AdaptationLoopbackToSeo,
    AdaptationLoopbackToSoAndSeo,
}
