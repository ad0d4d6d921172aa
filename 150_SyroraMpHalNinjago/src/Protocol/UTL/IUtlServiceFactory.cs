/*
 * Creates a UTL service from a GATT medium, a configuration provider, a connection id and a port.
 */
using Syrora.MpHal.MediumService;
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface IUtlServiceFactory
    {
        IUtlService Create(IGattMedium gattMedium, IUtlServiceConfigurationProvider utlServiceConfigurationProvider, String connectionId, string port);
    }
}
