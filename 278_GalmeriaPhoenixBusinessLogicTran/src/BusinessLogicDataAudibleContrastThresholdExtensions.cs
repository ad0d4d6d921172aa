using System;
using System.IO;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    /// <summary>
    /// Extension methods for <see cref="BusinessLogicDataAudibleContrastThreshold"/>.
    /// </summary>
    public static class BusinessLogicDataAudibleContrastThresholdExtensions
    {
        /// <summary>
        /// Writes the 'AudibleContrastThreshold' data to the specified <paramref name="writer"/>.
        /// </summary>
        /// <remarks>
        /// Checks that <paramref name="writer"/> is not <see langword="null"/>. If it is <see langword="null"/>
        /// then a <see cref="ArgumentNullException"/> is thrown.
        /// If <paramref name="blockIndex"/> is the audible contrast threshold data block this 
        /// method writes a flag telling whether a value is present, followed by the 'AudibleContrastThreshold'
        /// value and its date if the data-value isn't <see langword="null"/>.
        /// </remarks>
        /// <param name="writer">The writer.</param>
        /// <param name="blockIndex">Index of the block.</param>
        /// <param name="blockVersion">Version of the block. (Not used)</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="writer"/> is <see langword="null"/>.</exception>
        public static void Write(this BusinessLogicDataAudibleContrastThreshold data, BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            if (blockIndex != 6)
            {
                return;
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // A null instance is written as the false flag alone.
            var value = data;
            bool actValueIsNull = value == null || value.AudibleContrastThresholdValue == null;
            // This flag must match the layout that Read expects: one bool, then a short and a
            // ushort only when it is true.
            writer.Write(!actValueIsNull);

            if (!actValueIsNull)
            {
                writer.Write(value.AudibleContrastThresholdValue.Value); //type short
                writer.Write(value.ModificationDate); //type ushort
            }
        }
    }
}
