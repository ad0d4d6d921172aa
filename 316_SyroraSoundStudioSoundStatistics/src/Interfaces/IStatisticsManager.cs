namespace Syrora.SoundStudio.SoundStatistics.Interfaces
{
    using System;

    using Data.Observables;

    /// <summary>
    /// Provides statistics calculations for observable entities.
    /// </summary>
    public interface IStatisticsManager
    {
        /// <summary>
        /// Creates or retreives calculation of statistics for given <see cref="ObservableScene"/>.
        /// </summary>
        /// <param name="scene">Source <see cref="ObservableScene"/>.</param>
        /// <returns>Completed statistics.</returns>
        IObservable<IStatisticsResult> CalculateForScene(ObservableScene scene);

        /// <summary>
        /// Removes all calculations for given scene from internal stream.
        /// </summary>
        /// <param name="scene">Scene to remove.</param>
        void RemoveCalculation(ObservableScene scene);

        /// <summary>
        /// Hints to bias calculation ordering by progress.
        /// </summary>
        /// <param name="progress">Progress of renderer from 0.0 to 1.0.</param>
        void HintProgress(double progress);
    }
}
