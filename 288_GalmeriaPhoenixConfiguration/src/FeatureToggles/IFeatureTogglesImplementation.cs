using System;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
    /// <summary>
    /// TEnum is limited to value types implementing IConvertible, which includes enums.
    /// </summary>
    public interface IFeatureTogglesImplementation<in TEnum> where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Answer whether a feature toggle is enabled or not.
        /// </summary>
        bool IsEnabled(TEnum featureName);

        /// <summary>
        /// Answer whether a feature toggle is defined or not.
        /// </summary>
        bool IsDefined(TEnum featureName);
    }
}
