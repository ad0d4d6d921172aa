/*
 * Creates a LockCOMPort, which takes the COM port lock as soon as it is constructed and throws if
 * it cannot.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
    /// <summary>
    /// Implementation of <see cref="ILockCOMPortFactory"/>
    /// </summary>
    public class LockCOMPortFactory : ILockCOMPortFactory
    {
        /// <inheritdoc/>
        public ILockCOMPort Create(IHiproWrapper hiproWrapper, IPortsProvider portsProvider)
        {
            return new LockCOMPort(hiproWrapper, portsProvider);
        }
    }
}
