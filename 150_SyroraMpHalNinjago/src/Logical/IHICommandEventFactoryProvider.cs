using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical.Command;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Commands subscribing meta data: queried from the instrument when creating a HIC, set on every HiCommand.
    /// </summary>
    public interface IHICommandEventFactoryProvider : IUtlServiceContractsFactory, IHICommandEventFactory
    {
        /// <summary>
        /// Initializes the actual factory provider with the correct variant in relation to the given hiid properties.
        /// </summary>
        /// <param name="hiidProperties">The hiid properties.</param>
        void InitializeProvider(IReadOnlyDictionary<string, object> hiidProperties);
    }
}
