/*
 * Read-only description of a networked device: model, versions, serial, IP address and service.
 */
using System;
using System.Net;

namespace Gallavia.Common
{
    public interface IEquipment
    {
        IModel model { get; }
        String serverversion { get; }
        String apiversion { get; }
        String serial { get; }
        IPAddress ipaddress { get; }
        IService service { get; }
    }
}
