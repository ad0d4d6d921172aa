namespace Syrora.SoundStudio.Model
{
    using System;

    /// <summary>
    /// Interface for all model types used in collections.
    /// </summary>
    public interface ICollectionItem
    {
        /// <summary>
        /// Gets the id of the item.
        /// </summary>
        Guid Id { get; }
    }
}
