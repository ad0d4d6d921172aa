using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    #region Audiograms

    /// <summary>
    /// This class provides an implementation of the IAudiograms interface.
    /// </summary>
    [Serializable]
    [ImplementationVersion(1, 0)]
    public sealed class Audiograms : IAudiograms
    {
        #region Constructors

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public Audiograms()
        {
            // Create new instance of all audiogram types
            AC = new Audiogram();
            // The three audiograms start empty and non-null, so IsEmpty and WriteXml can use them
            // without null checks.
            BC = new Audiogram();
            UCL = new Audiogram();
            // Headphones is the default transducer when nothing else has been read.
            ACTransducer = AudiometryData.Headphones;
        }

        /// <summary>
        /// Custom constructor. 
        /// </summary>
        public Audiograms(IAudiogram newAC)
        {
            // Create new instance of all audiogram types
            AC = newAC;
            // ACTransducer is not set here, so it keeps the enum's default value.
            BC = new Audiogram();
            UCL = new Audiogram();
        }

        #endregion

        #region IAudiograms Members

        /// <summary>
        /// This property indicates the used audiometry data.
        /// </summary>
        public AudiometryData ACTransducer { get; set; }

        /// <summary>
        /// This property specifies the air conduction audiogram.
        /// </summary>
        public IAudiogram AC { get; set; }

        /// <summary>
        /// This property specifies the bone condiction audiogram.
        /// </summary>
        public IAudiogram BC { get; set; }

        /// <summary>
        /// This property specifies the uncomfortable loudness level audiogram.
        /// </summary>
        public IAudiogram UCL { get; set; }

        /// <summary>
        /// This method checks if the object contains any audiograms
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // This throws if AC, BC or UCL has been set to null.
            if (AC.Count > 0)
            {
                return false;
            }
            if (BC.Count > 0)
            {
                return false;
            }
            if (UCL.Count > 0)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Object Members

        /// <summary>
        /// This method compares the object with another object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (ReferenceEquals(obj, null) || GetType() != obj.GetType())
            {
                // A differing runtime type is rejected before any member is compared, so the later
                // cast to IAudiograms cannot give null.
                return false;
            }

            // Trivial test
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var audiograms = obj as IAudiograms;

            // The spectrum is spezialized to audiogram.Equal
            if (!audiograms.AC.Equals(AC))
            {
                // ACTransducer is compared as well, since GetHashCode includes it.
                return false;
            }
            if (audiograms.ACTransducer != ACTransducer)
            {
                return false;
            }
            if (!audiograms.BC.Equals(BC))
            {
                return false;
            }
            return audiograms.UCL.Equals(UCL);
        }

        /// <summary>
        /// This method returns a hash code for the object. It is mainly used for algorithms
        /// that use hash tables.
        /// </summary>
        /// <returns>The hash code value.</returns>
        public override int GetHashCode()
        {
            // Combine the above hashness
            return ACTransducer.GetHashCode()
                ^ (AC?.GetHashCode() ?? 0)
                ^ (BC?.GetHashCode() ?? 0)
                ^ (UCL?.GetHashCode() ?? 0);
        }

        #endregion

        #region Implementation of ICloneable

        /// <summary>
        /// This method performs a deep copy of the object.
        /// </summary>
        public IAudiograms Clone()
        {
            // Copy all audiograms
            var audiograms = new Audiograms()
                                 {
                                     AC = AC.Clone(),
                                     BC = BC.Clone(),
                                     UCL = UCL.Clone(),
                                     ACTransducer = ACTransducer,
                                 };

            // Each audiogram is cloned separately, so changes to the copy leave this instance
            // unchanged.
            return audiograms;
        }

        #endregion

        #region Implementation of IXmlSerializable

        /// <summary>
        /// This method is not supported, because we use the custom read/write methods to
        /// manipulate the XML.
        /// </summary>
        /// <returns>Never returns; always throws NotSupportedException.</returns>
        public XmlSchema GetSchema()
        {
            // The schema is never produced; XmlSerializer relies on ReadXml and WriteXml alone.
            throw new NotSupportedException("GetSchema");
        }

        /// <summary>
        /// This method fills the object with properties contained in the passed in xml
        /// document.
        /// </summary>
        /// <param name="reader">A reference to the xml document.</param>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader", "Argument 'reader' cannot be null.");

            // Audiometry Data including the audiometry data AC
            if (!reader.IsEmptyElement)
            {
                // This moves from the container's start tag to its first child element.
                reader.Read();
                while (reader.IsStartElement())
                {
                    // The element name of the AC audiogram records the transducer that was used
                    switch (reader.LocalName)
                    {
                        case "AC":
                            // AC, IP and FF all load into the same AC audiogram, and whichever
                            // comes last sets the transducer.
                            AC.ReadXml(reader);
                            ACTransducer = AudiometryData.Headphones;
                            break;
                        case "IP":
                            AC.ReadXml(reader);
                            ACTransducer = AudiometryData.InsertEarphones;
                            break;
                        case "FF":
                            AC.ReadXml(reader);
                            ACTransducer = AudiometryData.FreeField;
                            break;
                        case "BC":
                            BC.ReadXml(reader);
                            break;
                        case "UCL":
                            UCL.ReadXml(reader);
                            break;
                        default:
                            // Any element other than these five aborts the whole read.
                            throw new NotSupportedException("Unknown audiogram type '" + reader.LocalName + "'.");
                    }

                }
            }

            // Move the reader past the end element.
            reader.Read();
        }

        /// <summary>
        /// This method serializes the object into an XML document.
        /// </summary>
        /// <param name="writer">A reference to the XML document.</param>
        public void WriteXml(XmlWriter writer)
        {
            // WriteXml writes the AC data under the "AC", "IP" or "FF" element according to
            // ACTransducer, matching the names ReadXml expects.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Empty audiograms are left out; ReadXml then keeps its freshly built empty instance
            // for them.
            if (!AC.IsEmpty())
            {
                writer.WriteStartElement(ACTransducer == AudiometryData.InsertEarphones ? "IP"
                    : ACTransducer == AudiometryData.FreeField ? "FF" : "AC");
                AC.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (!BC.IsEmpty())
            {
                writer.WriteStartElement("BC");
                BC.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (!UCL.IsEmpty())
            {
                writer.WriteStartElement("UCL");
                UCL.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion
    }

    #endregion
}
