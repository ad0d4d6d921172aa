using Prism.Regions;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines a unified API for interacting with regions using the Prism <see cref="IRegionManager"/>.
    /// </summary>
    public interface IPhoenixRegionManager
    {
        /// <summary>
        /// Gets (or sets) an <see cref="IRegion"/> by its name.
        /// </summary>
        /// <param name="regionName">Name of the region to return.</param>
        /// <returns>The matching <see cref="IRegion"/>.</returns>
        /// <exception cref="System.ArgumentException">If the requested region does not exist, attempting to get a region will cause a <see cref="System.ArgumentException"/> to be thrown.</exception>
        IRegion this[string regionName] { get; }

        /// <summary>
        /// Returns <see langword="true"/> if a <see cref="IRegion"/> with the provided name, <see langword="false"/> otherwise.
        /// </summary>
        /// <param name="regionName">The name of the region to test for existence.</param>
        bool ContainsRegionWithName(string regionName);

        /// <summary>
        /// Removes a single region by its name.
        /// </summary>
        /// <param name="regionName">The name of the region to remove.</param>
        /// <returns><see langword="true"/> if the region was removed <see langword="false"/> if the region is not found.</returns>
        bool Remove(string regionName);

        /// <summary>
        /// Gets the underlying <see cref="IRegionManager"/>.
        /// </summary>
        IRegionManager UnderlyingManager { get; }
    }
}
