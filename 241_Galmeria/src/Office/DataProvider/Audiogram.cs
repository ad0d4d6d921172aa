using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
// using Galmeria.Office.Properties;

namespace Galmeria.Office.DataProvider
{
    #region Audiogram

    /// <summary>
    /// This class provides an implementation of the IAudiogram interface.
    /// </summary>
    [Serializable]
    [ImplementationVersion(1, 0)]
    public class Audiogram : Spectrum, IAudiogram
    {
        #region Private Fields

        /// <summary>
        /// This field stores additional information about measurements
        /// </summary>
        private SortedList<Double, AudiogramStatus> audiogramInformation = new SortedList<double, AudiogramStatus>();

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public Audiogram()
        {
        }

        /// <summary>
        /// Copy Constructor, this constructor is not a real copy constructor it only copies the hole audiogram.
        /// Audiogram type of the source will not be copied.
        /// </summary>
        /// <param name="audiogram"></param>
        public Audiogram(IAudiogram audiogram)
            : base(audiogram.Frequencies, audiogram.Values)
        {
            // Copy all audiogram information objects
            foreach (KeyValuePair<double, AudiogramStatus> keyValuePair in audiogram.AudiogramInformation)
            {
                // Add throws on a duplicate key, but the source list is itself a SortedList keyed
                // by frequency, so each key arrives once.
                audiogramInformation.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }

        #endregion

        #region IAudiogram Members

        /// <summary>
        /// This property returns a reference to an audiogram information object.
        /// </summary>
        public SortedList<Double, AudiogramStatus> AudiogramInformation
        {
            // The live list is returned, not a copy, so callers can change statuses without going
            // through Insert or SetAudiogramInformation.
            get { return audiogramInformation; }
        }

        /// <summary>
        /// This method inserts an audiogram measurement. If an already inserted 
        /// measurement have the same frequency the old measurement is overridden.
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="value"></param>
        /// <param name="information"></param>
        public virtual void Insert(Double frequency, Double value, AudiogramStatus information)
        {
            // The base spectrum is updated first; the indexer then adds or replaces the status, so
            // a repeated frequency keeps a single entry.
            base.Insert(frequency, value);
            audiogramInformation[frequency] = information;
        }
        
        /// <summary>
        /// This method overrides the existing Audiogram information value at the given frequency
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="information"></param>
        public virtual void SetAudiogramInformation(Double frequency, AudiogramStatus information)
        {
            // This writes a status even when the spectrum has no value at that frequency, which
            // lets the two collections drift apart.
            audiogramInformation[frequency] = information;
        }

        /// <summary>
        /// This method gets the audiogram information connected to the given frequency
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public AudiogramStatus GetAudiogramInformationAtFrequency(Double frequency)
        {
            // A frequency with no status entry reads as Unknown rather than throwing.
            if (audiogramInformation.ContainsKey(frequency))
            {
                return audiogramInformation[frequency];
            }

            return AudiogramStatus.Unknown;
        }

        /// <summary>
        /// This method removes an audiogram measurement of a spectrum. 
        /// If the spectrum does not contain an audiogram measurement for the passed in frequency this method will not have any effect.
        /// </summary>
        /// <param name="frequency">The frequency of the measurement.</param>
        public override bool RemoveAt(Double frequency)
        {
            // The status is removed only if the base removal succeeded, because && short-circuits;
            // when the base returns false, any status entry stays.
            return base.RemoveAt(frequency) && audiogramInformation.Remove(frequency);
        }

        /// <summary>
        /// This method returns true if the audiogram contains a valid measurement for a given frequency
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public bool IsValidMeasurement(Double frequency)
        {
            AudiogramStatus audiogramInformation = GetAudiogramInformationAtFrequency(frequency);

            // Only NoStatus and Unknown count as valid, so any other status marks the value as not
            // usable, and a frequency never inserted also counts as valid.
            return audiogramInformation == AudiogramStatus.NoStatus ||
                    audiogramInformation == AudiogramStatus.Unknown;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method inserts an audiogram measurement. If an already inserted 
        /// measurement have the same frequency the old measurement is overridden.
        /// </summary>
        /// <param name="frequency"></param>
        /// <param name="value"></param>
        public override void Insert(Double frequency, Double value)
        {
            base.Insert(frequency, value);

            // An existing status is kept, so overwriting a value through this overload does not
            // reset a status set earlier.
            if (!audiogramInformation.ContainsKey(frequency))
            {
                audiogramInformation.Add(frequency, AudiogramStatus.Unknown);
            }
        }

        /// <summary>
        /// This method removes all measurement of the spectrum.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            audiogramInformation.Clear();
        }

        /// <summary>
        /// This method serializes an audiogram object as XML.
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            for (int i = 0; i < Frequencies.Length; i++)
            {
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("Frequency", XmlConvert.ToString(Frequencies[i]));
                // The indexer throws KeyNotFoundException if a frequency in the spectrum has no
                // status entry; the status is written as its integer value.
                writer.WriteAttributeString("Status", XmlConvert.ToString((int)audiogramInformation[Frequencies[i]]));
                // The invariant culture keeps the decimal point as '.', so the value reads back on
                // any locale.
                writer.WriteString(Values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));

                writer.WriteEndElement();
            }
        }


        /// <summary>
        /// This method deserializes an audiogram object from XML.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadXml(XmlReader reader)
        {
            // NOTE: When the XmlReader is passed to the IXmlSerialiazble interface, 
            // it has already been positioned at the beginning of the element and on the correct node. 
            // To determine whether there are attributes present, check the HasAttributes property.

            if (reader == null)
                throw new ArgumentNullException("reader");

            // Clearing first makes reading replace the contents instead of merging into them.
            Clear();

            if (!reader.IsEmptyElement)
            {
                // This steps past the start tag of the wrapping element to reach the first Value
                // child.
                reader.Read();

                while (reader.IsStartElement())
                {
                    // XmlConvert throws if the Frequency attribute is missing or cannot be parsed.
                    double frequency = XmlConvert.ToDouble(reader.GetAttribute("Frequency"));
                    // Enum.Parse accepts either the numeric text written by WriteXml or a member
                    // name, and throws when Status is missing.
                    AudiogramStatus audiogramstatus = (AudiogramStatus)Enum.Parse(typeof(AudiogramStatus), reader.GetAttribute("Status"));

                    // This reads the content and moves past the end tag, which advances the loop
                    // to the next sibling.
                    double value = reader.ReadElementContentAsDouble();

                    Insert(frequency, (Double)value, (AudiogramStatus)audiogramstatus);
                }
            }

            // Move the reader past the end element.
            reader.Read();
        }

        /// <summary>
        /// This method compares the object with another object.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>true if the objects are identical, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // base.Equals is assumed to have already rejected null and other types; after that the
            // cast treats any passing object as an Audiogram.
            var audiogram = (Audiogram)obj;
            // Both lists are walked by index, which relies on the base check having proved the
            // other side has at least as many entries.
            for (int i = 0; i != audiogramInformation.Count; ++i)
            {
                if (!audiogramInformation.Keys[i].Equals(audiogram.audiogramInformation.Keys[i]))
                {
                    return false;
                }

                if (!audiogramInformation.Values[i].Equals(audiogram.audiogramInformation.Values[i]))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// This method returns a hash code for the object. It is mainly used for algorithms
        /// that use hash tables.
        /// </summary>
        /// <returns>The hash code value.</returns>
        public override int GetHashCode()
        {
            // Only spectrum data feeds the hash, so objects that differ only in status still share
            // a hash code, which Equals allows.
            return base.GetHashCode();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// This method performs a shallow copy of the object.
        /// </summary>
        /// <returns></returns>
        public IAudiogram Clone()
        {
            // The copy constructor copies the frequencies, values and statuses into new
            // collections.
            var audiogram = new Audiogram(this);
            return audiogram;
        }

        /// <summary>
        /// This method performs a shallow copy of the object.
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            var audiogram = new Audiogram(this);
            return audiogram;
        }

        #endregion
    }

    #endregion
}
