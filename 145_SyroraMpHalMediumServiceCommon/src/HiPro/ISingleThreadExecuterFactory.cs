/*
 * GetOrCreate hands out an executer and reuses one if it already exists.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface ISingleThreadExecuterFactory: IDisposable
{
    ISingleThreadExecuter GetOrCreate();
}
