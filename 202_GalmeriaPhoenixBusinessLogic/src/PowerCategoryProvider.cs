/*
 * Maps a fitting level onto a power category using a fixed threshold table, and answers whether a
 * level reaches a given category; exported as a singleton.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic;

[Export(typeof(IPowerCategoryProvider), IsSingleton = true)]
public class PowerCategoryProvider : IPowerCategoryProvider
{
    /// <summary>
    /// Thresholds must stay in ascending order, because the lookup takes the last entry whose
    /// threshold the level reaches.
    /// </summary>
    private static readonly IList<KeyValuePair<PowerCategory, int>> PowerLevels = new List<KeyValuePair<PowerCategory, int>>
    {
        new(PowerCategory.NonPower, 0),
        new(PowerCategory.Power, 100),
        new(PowerCategory.PowerPlus, 105),
        new(PowerCategory.SuperPower, 110),
        new(PowerCategory.UltraPower, 120)
    };
    
    /// <summary>
    /// Compares enum values, so the result depends on PowerCategory's declared order.
    /// </summary>
    public bool IsPowerCategory(double instrumentFittingLevel, PowerCategory powerCategory) =>
        GetPowerCategory(instrumentFittingLevel) >= powerCategory;

    public PowerCategory GetPowerCategory(double fittingLevelValue)
    {
        if (fittingLevelValue == 0)
        {
            return PowerCategory.Unknown;
        }
        
        // Example: 107 reaches 0, 100 and 105 but not 110, giving PowerPlus; a negative level
        // matches no entry, and Last then throws InvalidOperationException.
        return PowerLevels.Last(p => fittingLevelValue >= p.Value).Key;
    }
}
