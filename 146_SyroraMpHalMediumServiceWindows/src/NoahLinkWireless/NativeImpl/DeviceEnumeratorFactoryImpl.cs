/*
 * Lists the attached programmers of both Nibelung libraries and caches the combined list until
 * Clear or Dispose; the factory hands out a new enumerator on each Create.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class DeviceEnumeratorFactoryImpl : IDeviceEnumeratorFactory
    {
        public IDevicesEnumeratorWrapper Create() => new DevicesEnumeratorNativeImpl();
    }

    /// <summary>
    /// Lists the attached programmers of both Nibelung libraries, second generation first; the
    /// list is read once and kept until Clear.
    /// </summary>
    internal sealed class DevicesEnumeratorNativeImpl : IDevicesEnumeratorWrapper
    {
        private readonly global::Nibelung2.CPD.DeviceEnumerator enumeratorCpd2 = new global::Nibelung2.CPD.DeviceEnumerator();
        private readonly global::Nibelung.CPD.DeviceEnumerator enumeratorCpd1 = new global::Nibelung.CPD.DeviceEnumerator();
        private List<IEnumeratedDeviceWrapper> devices;

        public void Clear()
        {
            devices = null;
        }

        public async Task<IEnumerable<IEnumeratedDeviceWrapper>> EnumerateDevicesAsync()
        {
            if (devices == null)
            {
                var found = new List<IEnumeratedDeviceWrapper>();
                // Each second-generation wrapper finishes its asynchronous initialization before
                // it is added, so the list holds only initialized entries; the first library is
                // then enumerated synchronously.
                foreach (var device in await enumeratorCpd2.EnumerateDevicesAsync().ConfigureAwait(false))
                {
                    var wrapper = new EnumeratedDeviceNativeCPD2Impl(device);
                    await wrapper.Initialization.ConfigureAwait(false);
                    found.Add(wrapper);
                }

                found.AddRange(enumeratorCpd1.EnumerateDevices().Select(device => new EnumeratedDeviceNativeCPD1Impl(device)));
                devices = found;
            }

            // The same list instance is returned on every call until Clear, so programmers
            // attached or removed later show up only after that.
            return devices;
        }

        public void Dispose()
        {
            // Releases both library enumerators and drops the cache; the enumerators are not
            // recreated afterwards.
            enumeratorCpd2.Dispose();
            enumeratorCpd1.Dispose();
            devices = null;
        }
    }
}
