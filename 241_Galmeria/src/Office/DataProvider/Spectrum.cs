/*
 * Stores a spectrum as frequency-value pairs in a SortedList keyed by frequency. Frequencies and
 * Values therefore come out in ascending frequency order and line up index by index. The array
 * constructor, Insert and ReadXml all write through the indexer, so a repeated frequency keeps its
 * last value. In XML each point is a Value element, with a Frequency attribute and the value as
 * its text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Values by frequency; inserting at an existing frequency replaces its value.
    /// </summary>
    public class Spectrum : ISpectrum, IXmlSerializable
    {
        private readonly SortedList<double, double> points = new SortedList<double, double>();

        public Spectrum()
        {
        }

        public Spectrum(double[] frequencies, double[] values)
        {
            if (frequencies == null || values == null)
            {
                return;
            }

            // Pairs stop at the shorter array. For example, three frequencies and two values give
            // two points.
            for (int i = 0; i < frequencies.Length && i < values.Length; i++)
            {
                points[frequencies[i]] = values[i];
            }
        }

        public int Count { get { return points.Count; } }

        public double[] Frequencies { get { return points.Keys.ToArray(); } }

        public double[] Values { get { return points.Values.ToArray(); } }

        public virtual void Insert(double frequency, double value)
        {
            points[frequency] = value;
        }

        public virtual bool RemoveAt(double frequency)
        {
            return points.Remove(frequency);
        }

        public virtual void Clear()
        {
            points.Clear();
        }

        public bool IsEmpty()
        {
            return points.Count == 0;
        }

        /// <summary>
        /// A spectrum of this spectrum's values; a derived type's additional information is not copied.
        /// </summary>
        public ISpectrum Clone()
        {
            return new Spectrum(Frequencies, Values);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Existing points are dropped first, so reading replaces the spectrum instead of
            // merging into it.
            Clear();
            if (!reader.IsEmptyElement)
            {
                // Moves past the container's start tag. Each child then gives its frequency
                // attribute and double content, and ReadElementContentAsDouble advances to the
                // next sibling.
                reader.Read();
                while (reader.IsStartElement())
                {
                    double frequency = XmlConvert.ToDouble(reader.GetAttribute("Frequency"));
                    Insert(frequency, reader.ReadElementContentAsDouble());
                }
            }
            // Consumes the end tag, or the empty element itself, so the reader is left just after
            // this spectrum.
            reader.Read();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            foreach (var point in points)
            {
                writer.WriteStartElement("Value");
                // Both numbers are written independent of culture, so ReadXml can parse them back
                // with XmlConvert and ReadElementContentAsDouble.
                writer.WriteAttributeString("Frequency", XmlConvert.ToString(point.Key));
                writer.WriteString(point.Value.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as Spectrum;
            // Requires exactly the same runtime type. A Spectrum never equals an instance of a
            // derived type, even when their points are equal.
            if (other == null || other.GetType() != GetType())
                return false;
            return points.Keys.SequenceEqual(other.points.Keys) && points.Values.SequenceEqual(other.points.Values);
        }

        public override int GetHashCode()
        {
            // Uses only the point count. This stays consistent with Equals, because equal spectra
            // always have equal counts.
            return points.Count;
        }
    }
}
