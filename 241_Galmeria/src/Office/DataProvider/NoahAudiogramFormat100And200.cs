using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Reader of the binary Noah audiogram formats 100 and 200 (audiograms stored before format 500).
    /// The layout of these formats is not available, so such an audiogram is refused.
    /// </summary>
    public static class NoahAudiogramFormat100And200
    {
        public static object NoahActionToAudiogramData(BinaryBlock publicData, int formatStandard, AudiogramData audiogramData, bool ignoreAidedAudiograms)
        {
            throw new NotSupportedException($"Noah audiogram format {formatStandard} can not be read.");
        }
    }
}
