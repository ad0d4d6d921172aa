using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Chip accessor cache component
    /// </summary>
    public interface IChipCache
    {
        /// <summary>
        /// Checks, if caching of nvram runtime / ram values is enabled.
        /// </summary>
        /// <returns>True if it is enabled, false otherwise.</returns>
        bool IsRamAndNvRamRuntimeCachingEnabled();

        /// <summary>
        /// Checks, if caching of nvram runtime values is enabled.
        /// </summary>
        /// <returns>True if it is enabled, false otherwise.</returns>
        bool IsNvRamRuntimeCachingEnabled();

        /// <summary>
        /// Toggles (enables / disables) caching of ram / nvram runtime values.
        /// </summary>
        /// <param name="enable">True if it is enabled, false otherwise.</param>
        void ToggleRamCaching(bool enable);

        /// <summary>
        /// Toggles (enables / disables) caching of nvram runtime values.
        /// </summary>
        /// <param name="enable">True if it is enabled, false otherwise.</param>
        void ToggleNvRamRuntimeCaching(bool enable);

        /// <summary>
        /// Replaces the current cache container with a new one.
        /// </summary>
        /// <param name="newCacheContainer">The new cache container to set.</param>
        void ReplaceCache(Syrora.MpHal.MetaxRuntimeModel.IMemoryMapContainer newCacheContainer);

        /// <summary>
        /// Clears the cache of the containing <see cref="Syrora.MpHal.MetaxRuntimeModel.IVariable"/> variables.
        /// </summary>
        /// <param name="variables">The variables to clear the cache.</param>
        void Clear(params Syrora.MpHal.MetaxRuntimeModel.IVariable[] variables);

        /// <summary>
        /// Applies (updates) the cache with the containing variables.
        /// </summary>
        /// <param name="variables">The variables to apply to the cache.</param>
        void Apply(params Syrora.MpHal.MetaxRuntimeModel.IVariable[] variables);

        /// <summary>
        /// Applies (updates) the cache with the variables in the containing container.
        /// </summary>
        /// <param name="container">The container containing the variables to apply to the cache.</param>
        void Apply(Syrora.MpHal.MetaxRuntimeModel.IMemoryMapContainer container);

        /// <summary>
        /// Retrieves the values of the containing <see cref="Syrora.MpHal.MetaxRuntimeModel.IVariable"/> variables.
        /// </summary>
        /// <param name="container">The container to retrieve the variables contained.</param>
        void Retrieve(Syrora.MpHal.MetaxRuntimeModel.IMemoryMapContainer container);

        /// <summary>
        /// Updates the cache after a CL4 command 'enter controlled state' (to be triggered automatically!)
        /// </summary>
        /// <param name="bootFileIndex">The boot file index.</param>
        void UpdateAfterEnterControlledState(int bootFileIndex);

        /// <summary>
        /// Updates the cache after a CL4 command 'exit controlled state' (to be triggered automatically!)
        /// </summary>
        void UpdateAfterExitControlledState();

        /// <summary>
        /// Retrieves the variables the value is currently cached.
        /// </summary>
        void Retrieve(IEnumerable<Syrora.MpHal.MetaxRuntimeModel.IVariable> variables);

        /// <summary>
        /// Clears the variables that match the cached value.
        /// </summary>
        /// <param name="variables">The variable to clear matching values.</param>
        /// <param name="threshold">Threshold for comparison. (e.g. Single floating values: it defines the difference between the numbers under which they are still considered to be the same)</param>
        /// <returns>The variable values which have been cleared.</returns>
        Syrora.MpHal.MetaxRuntimeModel.IVariable[] ClearMatchingVariableValues(IEnumerable<Syrora.MpHal.MetaxRuntimeModel.IVariable> variables, int threshold = 0);
    }
}
