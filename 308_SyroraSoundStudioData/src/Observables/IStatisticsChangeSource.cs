using System;

namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// Feeds statistics tracking with changes from the scene hierarchy.
    /// </summary>
    public interface IStatisticsChangeSource
    {
        /// <summary>
        /// Observable that emits information about changes in statisitcs-impacting
        /// properties in the scene hierarchy.
        /// </summary>
        IObservable<IStatisticsImpactingProperty> ChangeSource { get; }

        /// <summary>
        /// Emits all current statistical property values.
        /// </summary>
        void PublishValues();
    }
}
