/*
 * Declares turning a JSON string into Sideable<SiiData>.
 */
using Newtonsoft.Json.Linq;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public interface IIMC2JsonExtractor
    {
        Sideable<SiiData> ExtractSiiData(string json);
    }
}
