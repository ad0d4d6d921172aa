/*
 * Builds an ILockCOMPort from an IHiproWrapper, which offers the COM port lock calls, and an
 * IPortsProvider.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface ILockCOMPortFactory
{
    ILockCOMPort Create(IHiproWrapper hiproWrapper, IPortsProvider portsProvider);
}
