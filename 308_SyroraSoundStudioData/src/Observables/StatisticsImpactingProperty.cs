/*
 * Immutable record of one statistics-relevant event: a value added, removed or changed, tagged
 * with the hash code of the object it came from. Instances are built only through the three
 * factory methods, and readers pull the value back out with GetAs.
 */
namespace Syrora.SoundStudio.Data.Observables
{
    internal class StatisticsImpactingProperty : IStatisticsImpactingProperty
    {
        private readonly object value;

        private StatisticsImpactingProperty(StatisitcsPropertyChangeType changeType, string name, int hashCode, object value)
        {
            ChangeType = changeType;
            Name = name;
            ParentHashCode = hashCode;
            this.value = value;
        }

        public StatisitcsPropertyChangeType ChangeType { get; }

        public string Name { get; }

        public int ParentHashCode { get; }

        public static IStatisticsImpactingProperty Add(object value, int hashCode)
        {
            return new StatisticsImpactingProperty(StatisitcsPropertyChangeType.Add, string.Empty, hashCode, value);
        }

        public static IStatisticsImpactingProperty Remove(object value, int hashCode)
        {
            return new StatisticsImpactingProperty(StatisitcsPropertyChangeType.Remove, string.Empty, hashCode, value);
        }

        public static IStatisticsImpactingProperty Change(string name, object value, int hashCode)
        {
            return new StatisticsImpactingProperty(StatisitcsPropertyChangeType.Change, name, hashCode, value);
        }

        /// <summary>
        /// Returns default(T) instead of throwing when the value is null or of an unassignable
        /// type; for a boxed 0.5, GetAs&lt;double&gt;() gives 0.5 and GetAs&lt;string&gt;() gives
        /// null.
        /// </summary>
        public T GetAs<T>()
        {
            if (!typeof(T).IsAssignableFrom(value?.GetType()))
            {
                return default(T);
            }

            return (T)value;
        }
    }
}
