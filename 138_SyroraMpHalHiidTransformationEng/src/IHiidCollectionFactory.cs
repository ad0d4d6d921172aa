namespace Syrora.MpHal.HiidTransformationEngine;

using System;
using Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

/// <summary>
/// HIID collection factory interface.
/// </summary>
internal interface IHiidCollectionFactory
{
    /// <summary>
    /// Create a new HIID collection.
    /// </summary>
    /// <param name="version">HIID specification version.</param>
    /// <param name="platformTargetUid">Platform target UID.</param>
    /// <returns>A new, but unloaded, HIID definition collection.</returns>
    IHiidDefinitionCollection Create(Version version, int platformTargetUid);

    /// <summary>
    /// Create a new HIID collection without mappings definitions.
    /// </summary>
    /// <param name="version">HIID specification version.</param>
    /// <returns>A <see cref="IHiidDefinitionCollection"/> instance.</returns>
    IHiidDefinitionCollection CreateWithoutMappings(Version version);
}
