/*
 * Returns a PIF2-backed medium when a protocol is given, and otherwise an emulated medium with a
 * default MTU of 128.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using PIF2;

    internal class UtlMediumFactory : IUtlMediumFactory
    {
        /// <inheritdoc/>
        public IUtlMedium Create(IPif2Protocol pif2Protocol = default)
        {
            if (pif2Protocol != null)
            {
                return new UtlPif2Medium(pif2Protocol, true, 500);
            }

            var utlEmulatedProtocol =
                new UtlEmulatedMedium(defaultMtu: 128);

            return utlEmulatedProtocol;
        }
    }
}
