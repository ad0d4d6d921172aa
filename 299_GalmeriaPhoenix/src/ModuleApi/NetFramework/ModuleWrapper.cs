/*
 * IModule view over a module-API Module; WrappedModule is internal so that ModuleApiWrapper can
 * launch and close IMC on it.
 */
using System.Linq;
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class ModuleWrapper : IModule
    {
        private readonly Module module;

        public ModuleWrapper(Module module)
        {
            this.module = module;
        }

        public int ModuleId => module.ModuleId;
        public string Name => module.Name;
        public string IMCServer => module.IMCServer;

        /// <summary>
        /// Builds a new list of protocol numbers on every read.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IProtocol> Protocols => module.Protocols.Select(p => new ProtocolWrapper(p.Number)).ToList();

        internal Module WrappedModule => module;
    }
}
