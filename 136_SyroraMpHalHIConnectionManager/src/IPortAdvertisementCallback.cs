/*
 * Declares a port-scanning callback that can also be disposed and can stop advertisements
 * asynchronously.
 */
using Syrora.MpHal.ChipService;
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager
{
    public interface IPortAdvertisementCallback : IPortScanningCallback, IDisposable
    {
        Task StopAdvertisementsAsync();
    }
}
