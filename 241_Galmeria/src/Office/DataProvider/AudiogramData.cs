/*
 * Holds one stored audiogram record: a per-side set of audiograms plus an id, connection handle,
 * creation date and module id. New instances take descending negative ids from a class-wide
 * counter, and a negative id is what marks a record as new. Equality and hashing compare the
 * audiograms by writing each side to an XML string. DeepCopy clones each side, so the copy shares
 * no audiogram objects with its source.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

namespace Galmeria.Office.DataProvider
{
    public class AudiogramData : IAudiogramData, IPersistentData, IEquatable<IPersistentData>, ICopiableData<AudiogramData>
    {
        private const string GalmeriaNS = "http://www.vendor.example/xml/2011/06/09";
        /// <summary>
        /// Shared by every instance; each constructor or MarkAsNew call takes the current value and
        /// then decrements it, so ids run -1, -2, -3 and IsNew reports true for all of them.
        /// </summary>
        private static int newInstanceCounter = -1;

        public AudiogramData()
        {
            Id = newInstanceCounter--;
            CreationDate = DateTime.Now;
            ModuleId = 0;
            Audiogram = new Sideable<IAudiograms>();
        }

        public void MarkAsNew()
        {
            // Gives a copied record a fresh negative id, so it stops comparing equal to the record
            // it was copied from.
            Id = newInstanceCounter--;
        }

        #region IEquatable<AudiogramData> Members

        public bool Equals(AudiogramData data)
        {
            if (data == null) { return false; }

            if (ReferenceEquals(this, data)) { return true; }

            // Audiograms are compared through their serialized XML, so two separately built but
            // identical sets count as equal; HasIgnoredAidedMeasurementPoints,
            // AudibleContrastThreshold and AdditionalData take no part in the comparison.
            return data.Id == Id & data.ConnectionHandle == ConnectionHandle &
                DataToolbox.Equals(data.CreationDate, CreationDate) &
                data.ModuleId == ModuleId &
                ToHashString(Audiogram) == ToHashString(data.Audiogram);
        }

        #endregion

        #region IDataObject Members

        public IPersistentDataKey Key { get { return new AudiogramDataKey(this); } }

        public DateTime CreationDate { get; set; }
        #endregion
        public ISideable<IAudiograms> Audiogram { get; private set; }

        public bool HasIgnoredAidedMeasurementPoints { get; set; }

        public double? AudibleContrastThreshold { get; set; }

        public int ModuleId { get; set; }

        #region ICopiableData<AudiogramDataProvider.Audiogram> Members

        public IAudiogramData Clone()
        {
            return DeepCopy();
        }

        public bool IsEmpty()
        {
            return (Audiogram.Left.IsEmpty() && Audiogram.Right.IsEmpty());
        }

        #endregion

        #region IEquatable<IPersistentData> Members

        public bool Equals(IPersistentData other)
        {
            return Equals(other as AudiogramData);
        }

        #endregion

        #region IPersistentData Members

        public ConnectionHandle ConnectionHandle { get; set; }
        public int Id { get; set; }
        public bool IsNew { get { return Id < 0; } }
        public dynamic AdditionalData { get; set; }

        #endregion

        public AudiogramData DeepCopy()
        {
            // MemberwiseClone copies Id, dates, flags and AdditionalData as they are, so the copy
            // keeps the source's id until MarkAsNew is called; only the handle and the audiograms
            // are replaced with copies.
            var copy = (AudiogramData)MemberwiseClone();
            copy.ConnectionHandle = ConnectionHandle == null ? null : ConnectionHandle.DeepCopy();
            copy.Audiogram = DeepCopy(Audiogram);
            return copy;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AudiogramData);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = Id;
                // Uses the same XML string as Equals, so equal records hash alike; CreationDate is
                // left out of the hash.
                result = (result * 397) ^ ToHashString(Audiogram).GetHashCode();
                result = (result * 397) ^ (ConnectionHandle != null ? ConnectionHandle.GetHashCode() : 0);
                result = (result * 397) ^ ModuleId;
                return result;
            }
        }

        private static string ToHashString(ISideable<IAudiograms> audiogram)
        {
            // A null set yields an empty string, so two null sets compare equal.
            if (audiogram == null)
            {
                return String.Empty;
            }

            var hashString = new StringBuilder();

            // Sides are appended in StrictSides order, each as its own Audiograms element carrying
            // a Side attribute.
            foreach (StrictSide side in audiogram.StrictSides)
            {
                hashString.Append(ToXmlString(side, audiogram[side]));
            }

            return hashString.ToString();
        }

        private static string ToXmlString(StrictSide side, IXmlSerializable audiograms)
        {
            var xmlBuilder = new StringBuilder();
            var xmlSettings = new XmlWriterSettings { OmitXmlDeclaration = true };

            // Disposing the writer closes the open Audiograms element and flushes into the
            // builder, so the builder is read only after the using block.
            using (var xmlWriter = XmlWriter.Create(xmlBuilder, xmlSettings))
            {
                xmlWriter.WriteStartElement("Audiograms");
                xmlWriter.WriteAttributeString("Side", side.ToString());

                audiograms.WriteXml(xmlWriter);
            }

            return xmlBuilder.ToString();
        }

        private static ISideable<IAudiograms> DeepCopy(ISideable<IAudiograms> audiogram)
        {
            if (audiogram == null)
            {
                return null;
            }

            var dupeAudiogram = new Sideable<IAudiograms>();

            foreach (StrictSide side in audiogram.StrictSides)
            {
                // Clone is called on every side's value, so each side listed in StrictSides must
                // hold a non-null set.
                dupeAudiogram[side] = audiogram[side].Clone();
            }

            return dupeAudiogram;
        }

        private class AudiogramDataKey : BasePersistentDataKey
        {
            public AudiogramDataKey(AudiogramData audiogramData) : base(audiogramData) { }

            public override bool Equals(IPersistentDataKey other)
            {
                // Requiring an AudiogramDataKey keeps keys of other record types with matching
                // base data from comparing equal.
                return (base.Equals(other) && other is AudiogramDataKey);
            }
        }
    }
}
