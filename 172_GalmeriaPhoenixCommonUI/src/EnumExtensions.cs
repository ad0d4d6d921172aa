using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Allows .FullName(Enum.Value) functionality on any instance of any Enum.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Produces text such as "DayOfWeek.Monday". Any struct is accepted, not only enums, and
        /// the type name carries no namespace.
        /// </summary>
        public static string FullName<T>(this T value) where T : struct => $"{typeof(T).Name}.{value}";
    }
}
