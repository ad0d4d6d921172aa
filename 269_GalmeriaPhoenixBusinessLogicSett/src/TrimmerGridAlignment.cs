using System;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    /// <summary>
    /// Aligns the trimmer grid of a session's generation-5 instruments with their gain curve (speech kneepoints). A
    /// session without a generation-5 instrument has no such grid and stays as it is. The conversion itself (the
    /// generation-5 grid's kneepoint tables) is not in the tree: a session that needs it is refused.
    /// </summary>
    [Export(typeof(ITrimmerGridAlignment), IsSingleton = true)]
    internal sealed class TrimmerGridAlignment : ITrimmerGridAlignment
    {
        private static readonly Version Generation5 = new Version(5, 0);

        public bool ConvertGeneration5ToSpeechKneepoints(SessionData sessionData)
        {
            var instruments = sessionData?.InstrumentSelection?.AsEnumerable().Where(instrument => instrument != null) ?? Enumerable.Empty<InstrumentSelectionData>();
            if (!instruments.Any(instrument => instrument.IsGenerationOrLater(Generation5)))
            {
                return false;
            }

            throw new NotSupportedException("The conversion of a generation-5 trimmer grid to speech kneepoints is not available.");
        }
    }
}
