/*
 * Audiogram contract: an ISpectrum of values by frequency plus an AudiogramStatus per frequency,
 * with insert and lookup by frequency, a validity check, cloning and XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    public interface IAudiogram : ISpectrum, ICloneable, IXmlSerializable
    {
        /// <summary>
        /// The new keyword hides ICloneable.Clone so callers get a typed IAudiogram without casting
        /// from object.
        /// </summary>
        new IAudiogram Clone();

        System.Collections.Generic.SortedList<double, AudiogramStatus> AudiogramInformation { get; }

        AudiogramStatus GetAudiogramInformationAtFrequency(double frequency);

        void Insert(double frequency, double value, AudiogramStatus information);
        void SetAudiogramInformation(double frequency, AudiogramStatus information);

        bool IsValidMeasurement(double frequency);
    }
}
