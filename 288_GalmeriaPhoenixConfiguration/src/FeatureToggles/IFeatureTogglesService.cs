using System;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
    /// <summary>
    /// Exposes only the enabled check, not IsDefined.
    /// </summary>
    public interface IFeatureTogglesService<TEnum> where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Answer whether a feature toggle is enabled or not.
        /// </summary>
        bool IsEnabled(TEnum featureName);
    }
}
