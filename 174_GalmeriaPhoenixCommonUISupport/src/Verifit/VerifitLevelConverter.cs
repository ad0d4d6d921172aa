/*
 * Turns a level key into its numeric level using a case-sensitive lookup; for example, Avg65 gives
 * 65.0.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

public static class VerifitLevelConverter
{
    private readonly static IDictionary<string, double> levelsValueMapping = new Dictionary<string, double>
    {
        { "Soft50", 50.0 },
        { "Soft55", 55.0 },
        { "Avg60", 60.0 },
        { "Avg65", 65.0 },
        { "Avg70", 70.0 },
        { "Loud75", 75.0 },
        { "Loud80", 80.0 },
    };

    public static double ToValue(string levelKey)
    {
        // Null gives 0.0 while an unknown key gives double.MinValue, so callers can tell the two
        // cases apart.
        if (levelKey is null)
        {
            return 0.0;
        }
        else if (levelsValueMapping.ContainsKey(levelKey))
        {
            return levelsValueMapping[levelKey];
        }
        else
        {
            return double.MinValue;
        }
    }
}
