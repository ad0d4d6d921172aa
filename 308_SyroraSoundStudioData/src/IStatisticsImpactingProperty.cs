namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Class for information of changes in statistics-impacting
    /// properties.
    /// </summary>
    public interface IStatisticsImpactingProperty
    {
        /// <summary>
        /// Property change type (collections vs. properties).
        /// </summary>
        StatisitcsPropertyChangeType ChangeType { get; }
        
        /// <summary>
        /// Hash code of the immediate parent object.
        /// </summary>
        int ParentHashCode { get; }

        /// <summary>
        /// Name of the property that has changed.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Converts to a specific object type.
        /// </summary>
        /// <typeparam name="T">Type to convert the object to.</typeparam>
        /// <returns></returns>
        T GetAs<T>();
    }
}
