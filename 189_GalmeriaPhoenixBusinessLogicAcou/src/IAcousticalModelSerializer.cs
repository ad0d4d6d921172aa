/*
 * Produces an AcousticalModel; Deserialize takes no input, so the implementation holds its source.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    public interface IAcousticalModelSerializer
    {
        AcousticalModel Deserialize();
     }
}
