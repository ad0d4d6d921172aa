using System;

namespace Syrora.MpHal.MediumService.Common.HiPro;

/// <summary>
/// Holds the HI-PRO driver logged in on a COM or USB port for as long as it is not disposed.
/// </summary>
public interface ILockCOMPort : IDisposable
{
}
