using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Hiid
{
    /// <summary>
    /// Provides Hiid version data and resolves diet entries for variables before commands use them.
    /// </summary>
    internal interface IHiidAccessor
    {
        /// <summary>
        /// Gets the Hiid version
        /// </summary>
        Version HiidVersion { get; }

        /// <summary>
        /// Gets the command event factory
        /// </summary>
        IHICommandEventFactory CommandEventFactory { get; }

        /// <summary>
        /// Additional Hiid variables for some newer commands in update range 45
        /// </summary>
        IEnumerable<string> AdditionalHiidVariables { get; }

        /// <summary>
        /// Resolves Diet Entries
        /// </summary>
        /// <param name="variables">Variables that contain the Hiid entries that must be resolved</param>
        /// <returns>Task</returns>
        Task ResolveDietEntriesAsync(IVariable[] variables);

        /// <summary>
        /// Gets the Hiid version
        /// </summary>
        Task<Version> GetHiidVersionAsync();
    }
}
