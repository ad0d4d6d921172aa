/*
 * Mutable settings plus the operation list that MfDServiceOperationPackageBuilder fills in and
 * returns from Build.
 */
namespace Syrora.MpHal.MfDServiceManager;

internal class MfDServiceOperationPackage : IMfDServiceOperationPackage
{
  public SessionType MinimumRequiredSession { get; set; }

  public bool KeepSession { get; set; }

  public bool StartAccessSemaphore { get; set; }

  public bool StopAccessSemaphore { get; set; }

  public IEnumerable<IMfDServiceOperation>? Operations { get; set; }
}
