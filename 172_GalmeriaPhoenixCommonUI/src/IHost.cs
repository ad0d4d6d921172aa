using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Represent a container of <see cref="IView"/>.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// The view placed in this host.
        /// </summary>
        IView View { get; set; }

        /// <summary>
        /// Destroys the host.
        /// </summary>
        void Destroy();
    }
}
