using System.Collections.Generic;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents the module info interface.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Gets the module ID.
        /// </summary>
        int ModuleId { get; }

        /// <summary>
        /// Gets the module name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the IMC server.
        /// </summary>
        string IMCServer { get; }

        /// <summary>
        /// Gets a list of protocols.
        /// </summary>
        IReadOnlyList<IProtocol> Protocols { get; }
    }
}
