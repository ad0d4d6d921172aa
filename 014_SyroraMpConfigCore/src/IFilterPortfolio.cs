using System.Collections.ObjectModel;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Filter portfolio interface
/// </summary>
public interface IFilterPortfolio
{
    /// <summary>
    /// Filters a portfolio given the filtered characterisitic.
    /// </summary>
    /// <param name="treeToFilter">The tree that is to be filtered.</param>
    /// <returns>The filtered tree.</returns>
    /// <exception cref="ConfigurationRootMissingException">
    /// Thrown when the dynamic configuration could not be found.
    /// </exception>
    /// <exception cref="FilterConfigurationInvalidException">
    /// Thrown when the filter configuration is invalid (e.g. version not found).
    /// Observes that this exception is only thrown when the configuration
    /// directory path <see name="IoC.Container.Configuration.DynamicConfigurationDirectoryPath"/>
    /// is non-empty.
    /// </exception>
    InstrumentsTreeInternal FilterInstrumentsTree(InstrumentsTreeInternal treeToFilter);

    /// <summary>
    /// Filters a collection of portfolios given the filtered characterisitic.
    /// </summary>
    /// <param name="models">The models that are to be filtered.</param>
    /// <returns>The filtered array of models.</returns>
    VersionedModelInternal[] FilterPortfolio(VersionedModelInternal[] models);

    /// <summary>
    /// Given a collection of models given as <see cref="VersionedModelInternal"/> returns
    /// a filtered list of models that represent Demo Flex models.
    /// </summary>
    /// <param name="models">The models to filter.</param>
    /// <returns>A collection of models that are representative of 'demo flex'.</returns>
    VersionedModelInternal[] FilterDemoFlexPortfolio(VersionedModelInternal[] models);

    /// <summary>
    /// Tries to activate instrument given an activation code. If activation succeeds
    /// then we return the filtered list of models given by the activation code.
    /// </summary>
    /// <param name="activationCode">The clear text activation code.</param>
    /// <param name="models">The models to filter.</param>
    /// <returns>An activation result that tells if the process was successful (<see cref="ActivationResultInternal.Success"/>),
    /// and the models that were activated.</returns>
    ActivationResultInternal TryActivateInstruments(string activationCode, VersionedModelInternal[] models);

    /// <summary>
    /// Tells if it is required to re-generate portfolio. The check will 
    /// look at
    /// everything that impacts the filters.
    /// </summary>
    bool RegeneratePortfolioRequired { get; }

    /// <summary>
    /// Re-generates the filtered portfolio.
    /// </summary>
    /// <param name="instrumentTrees">The tree that is to be filtered.</param>
    void RegeneratePortfolio(InstrumentsTreeInternal[] instrumentTrees);

    /// <summary>
    /// Gets the activation state of a given instrument
    /// </summary>
    /// <param name="instrument">The instrument that is to be tested.</param>
    /// <returns>The <see cref="ActivationStateInternal"/> state of the given instrument.</returns>
    ActivationStateInternal GetActivationState(ReadOnlyDictionary<string, object> instrument);

    /// <summary>
    /// Tries to activate a given <see cref="VersionedModelInternal"/> even 
    /// though the there is no activation code. As long as the name states 
    /// that we are allowed to activate a instrument then we will activate
    /// it.
    /// </summary>
    /// <param name="instrument">The instrument that is attempted to be activated</param>
    /// <returns>True if the instrument could be activated, false otherwise.</returns>
    bool TryDelayedActivate(ReadOnlyDictionary<string, object> instrument);
}
