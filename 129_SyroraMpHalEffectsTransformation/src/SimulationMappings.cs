/*
 * Maps each Variable element's LinkValue attribute to its Link attribute, looked up by exact key.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.EffectsTransformationEngine;
public class SimulationMappings
{
    private Dictionary<string, string> simulationMappings = new Dictionary<string, string>();

    public void Load(XContainer simulationMappingsDoc)
    {
        // Replaces any earlier content; a duplicate LinkValue makes ToDictionary throw
        // ArgumentException.
        simulationMappings = simulationMappingsDoc.Descendants("Variable").ToDictionary(v => v.Attribute("LinkValue").Value, v => v.Attribute("Link").Value);
    }

    public bool TryGetValue(string key, out string link)
    {
        return simulationMappings.TryGetValue(key, out link);
    }
}
