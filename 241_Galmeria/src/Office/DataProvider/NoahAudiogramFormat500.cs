using System.Xml.Linq;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Helper class. to parse the <see cref="INoahAction"/> item PublicData item to an
    /// audiogram object. The actual specification is valid for the style used after
    /// Noah 4.5, while for the previous versions there isn't a defined namespace and
    /// the <see cref="IAudiogramData"/> content is stored as 3 blobs.
    /// </summary>
    public static class NoahAudiogramFormat500
    {
        /// <summary>
        /// Element names are looked up in this namespace, so a document saved under a different
        /// namespace yields no audiogram points at all.
        /// </summary>
        private const string Format500NameSpace = "http://www.himsa.com/Measurement/Audiogram";

        /// <summary>
        /// Converts the <see cref="INoahAction"/> item PublicData field with the Audiogram XML
        /// schema during Noah 4.x, to a new <see cref="IAudiogramData"/> object.
        /// </summary>
        /// <param name="noahPublicData">The byte array from a <see cref="DatabaseTable.Noah"/> item.</param>
        /// <param name="audiogramDataEmpty">The empty <see cref="IAudiogramData"/> used as reference.</param>
        /// <param name="ignoreAidedAudiograms">True will ignore storing any hearing aids measurement. Otherwise false</param>
        /// <returns>A <see cref="IAudiogramData"/> object, with the Audiogram values. </returns>
        public static IAudiogramData NoahActionToAudiogramData(byte[] noahPublicData, IAudiogramData audiogramDataEmpty, bool ignoreAidedAudiograms = false)
        {
            // Only the namespace differs from the 502 reader; all parsing is shared with the
            // common class.
            return NoahAudiogramFormatCommon.NoahActionToAudiogramData(noahPublicData, audiogramDataEmpty, Format500NameSpace, ignoreAidedAudiograms);
        }

        /// <summary>
        /// See <see cref="NoahActionToAudiogramData(byte[], IAudiogramData, bool)"/>
        /// </summary>
        public static IAudiogramData NoahActionToAudiogramData(
            XDocument noahPublicData,
            IAudiogramData audiogramDataEmpty,
            bool ignoreAidedAudiograms = false)
        {
            // Takes an already loaded document, so the caller owns the parsing and any load
            // errors.
            return NoahAudiogramFormatCommon.NoahActionToAudiogramData(noahPublicData, audiogramDataEmpty, Format500NameSpace, ignoreAidedAudiograms);
        }
    }
}
