namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the active brand resource set; the brand list is not part of this contract.
    /// </summary>
    public interface IUiBrandManager
    {
        /// <summary>
        /// Gets the current brand.
        /// </summary>
        /// <value>
        /// The current brand.
        /// </value>
        UiResourceInfo CurrentBrand { get; }

        /// <summary>
        /// Optional method to initialize the infrastructure with a list of file names.
        /// </summary>
        /// <param name="resourceFiles">The resource files.</param>
        void Initialize(IReadOnlyList<string> resourceFiles);
    }
}
