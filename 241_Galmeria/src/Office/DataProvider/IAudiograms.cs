/*
 * Groups the AC, BC and UCL audiograms with their AC transducer, plus cloning, equality, an
 * emptiness check and XML serialization.
 */
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    public interface IAudiograms : IXmlSerializable
    {
        IAudiogram AC { get; set; }
        IAudiogram BC { get; set; }
        IAudiogram UCL { get; set; }

        IAudiograms Clone();
        bool Equals(object obj);
        int GetHashCode();

        bool IsEmpty();

        AudiometryData ACTransducer { get; set; }
    }
}
