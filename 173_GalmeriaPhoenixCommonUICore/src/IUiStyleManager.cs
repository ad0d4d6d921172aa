namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines the contract for a UI Style manager used by all
    /// Phoenix-enabled applications to insure consistent management of
    /// Application UI appearance.
    /// </summary>
    public interface IUiStyleManager
    {
        /// <summary>
        /// Gets the current style.
        /// </summary>
        /// <value>
        /// The current style.
        /// </value>
        UiResourceInfo CurrentStyle { get; }

        /// <summary>
        /// Gets the available styles that can be used.
        /// </summary>
        /// <value>
        /// The available styles.
        /// </value>
        IList<UiResourceInfo> AvailableStyles { get; }

        /// <summary>
        /// Optional method to initialize the infrastructure with a list of file names.
        /// </summary>
        /// <param name="resourceFiles">The resource files.</param>
        void Initialize(IReadOnlyList<string> resourceFiles);
    }
}
