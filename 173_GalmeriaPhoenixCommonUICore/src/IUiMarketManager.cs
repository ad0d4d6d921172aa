namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the active market resource set; available markets are not listed here.
    /// </summary>
    public interface IUiMarketManager
    {
        /// <summary>
        /// Gets the current market.
        /// </summary>
        /// <value>
        /// The current market.
        /// </value>
        UiResourceInfo CurrentMarket { get; }

        /// <summary>
        /// Optional method to initialize the infrastructure with a list of file names.
        /// </summary>
        /// <param name="resourceFiles">The resource files.</param>
        void Initialize(IReadOnlyList<string> resourceFiles);
    }
}
