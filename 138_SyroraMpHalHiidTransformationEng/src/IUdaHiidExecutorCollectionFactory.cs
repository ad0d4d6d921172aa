namespace Syrora.MpHal.HiidTransformationEngine;

using System;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Factory class for creating <see cref="IUdaWorkflowCollection"/> instances.
/// </summary>
internal interface IUdaHiidExecutorCollectionFactory
{
    /// <summary>
    /// Load available executors that reads value from a HIID entry.
    /// </summary>
    /// <param name="hiidVersion">The HIID version .</param>
    /// <param name="platformTargetUid">The platform target UID.</param>
    /// <returns>A new instance of <see cref="IUdaWorkflowCollection"/>.</returns>
    IUdaWorkflowCollection LoadReaders(Version hiidVersion, int platformTargetUid);

    /// <summary>
    /// Load available executors that writes value to a HIID entry.
    /// </summary>
    /// <param name="hiidVersion">HIID version.</param>
    /// <param name="platformTargetUid">Platform target UID.</param>
    /// <returns>A new instance of <see cref="IUdaWorkflowCollection"/>.</returns>
    IUdaWorkflowCollection LoadWriters(Version hiidVersion, int platformTargetUid);
}
