using System.Linq;
using System.Reflection;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public static class LevelIdExtensions
    {
        /// <summary>
        /// The level's own name, the first declared for its value (Avg65, Loud75, ...), which the level keys use;
        /// ToString may give any of the other names that share the value.
        /// </summary>
        public static string ToLevelName(this LevelId levelId)
        {
            return typeof(LevelId).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(field => (LevelId)field.GetValue(null) == levelId)?.Name ?? levelId.ToString();
        }
    }
}
