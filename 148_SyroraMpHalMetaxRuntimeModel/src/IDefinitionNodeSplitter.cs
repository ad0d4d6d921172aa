namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides a set of defintion lists to map individual definitions to 4 different organizational aspects of the baseclass
    /// <see cref="MemoryType"/>.
    /// </summary>
    internal interface IDefinitionNodeSplitter
    {
        /// <summary>
        /// These collections split one definition set by the aspect each definition serves.
        /// </summary>
        IReadOnlyCollection<ControlDefinition> ControlDefinitions { get; }

        IReadOnlyCollection<RegionDefinition> RegionDefinitions { get; }

        IReadOnlyCollection<MiscellaneousDefinition> MiscellaneousDefinitions { get; }

        /// <summary>
        /// Cycle entries link to their control through ParentKey.
        /// </summary>
        IReadOnlyCollection<IProgramCycleConfigDefinition> CycleConfigurations { get; }

        IReadOnlyCollection<IProgramCycleControlDefinition> CycleControls { get; }
    }
}
