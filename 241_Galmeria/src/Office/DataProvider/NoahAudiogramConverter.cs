using System;
using System.Globalization;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// This class implements the converter from audiogram to the corresponding NOAH action.
    /// </summary>
    public static class NoahAudiogramConverter
    {
        /// <summary>
        /// Converts the input action to a generalized audiogram.
        /// </summary>
        /// <param name="audiogramAction">The NOAH audiogram action.</param>
        /// <returns>The corresponding audiogram.</returns>
        public static AudiogramData NoahActionToAudiogramData(INoahAction audiogramAction)
        {
            // InvariantCulture keeps the parse independent of the machine's locale. A non-numeric
            // module id throws.
            var moduleId = Convert.ToInt32(audiogramAction.ModuleId,
                                           System.Globalization.CultureInfo.InvariantCulture);
            var audiogramData = new AudiogramData
                {
                    CreationDate = audiogramAction.DateCreated,
                    Id = audiogramAction.Id,
                    ModuleId = moduleId
                };

            // The format standard number picks the parser below, so it must parse even when the
            // data is never read.
            var formatStandard = Convert.ToInt32(audiogramAction.DataFormatCodeStandard,
                                                 System.Globalization.CultureInfo.InvariantCulture);
            // Only formats 500 and 502 carry PublicData as a hex string that is decoded to bytes
            // first. Every other number goes to the 100/200 parser, which receives both the raw
            // data and the format number.
            if(formatStandard == 500 || formatStandard == 502)
            {
                var audiogramBytes = Helper.ParseHex(audiogramAction.PublicData);
                if(formatStandard == 500)
                {
                    // The false argument is passed the same way to all three parsers. Because of
                    // the "as" cast, a parser result that is not AudiogramData gives null here
                    // instead of throwing.
                    return NoahAudiogramFormat500.NoahActionToAudiogramData(audiogramBytes, audiogramData, false) as AudiogramData;
                }

                return NoahAudiogramFormat502.NoahActionToAudiogramData(audiogramBytes, audiogramData, false) as AudiogramData;
            }

            // Format numbers outside 500 and 502 are not rejected here; the 100/200 parser
            // receives any such number.
            return NoahAudiogramFormat100And200.NoahActionToAudiogramData(new BinaryBlock(audiogramAction.PublicData),
                                                                            formatStandard,
                                                                            audiogramData,
                                                                            false) as AudiogramData;
        }

        /// <summary>
        /// Always writes format 502, whatever format the audiogram was read from, so a round trip
        /// can change the stored format.
        /// </summary>
        public static INoahAction AudiogramDataToNahAction(AudiogramData audiogramData, INoahAction noahAction)
        {
            // this is for normalization only, no need to worry about redundant signal data for generic data.
            return NoahAudiogramFormat502.AudiogramDataToNoahAction(audiogramData, noahAction);
        }
    }
}
