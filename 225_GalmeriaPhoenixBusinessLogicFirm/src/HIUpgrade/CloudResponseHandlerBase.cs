/*
 * Base for handlers that react to cloud responses for one side of an upgrade session. The
 * constructor stores the session id, detect id, side and logging for subclasses. Subclasses must
 * implement only the success case; every other response outcome does nothing unless a subclass
 * overrides it.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
  using Galmeria.Phoenix.ApplicationService.LoggingService;

  internal abstract class CloudResponseHandlerBase : ICloudResponseHandler, ILoggable
  {
    /// <summary>
    /// The HI upgrade session identifier
    /// </summary>
    protected internal string HiUpgradeSessionId { get; }

    /// <summary>
    /// The detect identifier
    /// </summary>
    protected internal string DetectId { get; }

    protected StrictSide Side { get; }

    public ILogging Logging { get; }

    protected CloudResponseHandlerBase(string hiUpgradeSessionId, string detectId, StrictSide side, ILogging logging)
    {
      this.HiUpgradeSessionId = hiUpgradeSessionId;
      this.DetectId = detectId;
      this.Side = side;
      this.Logging = logging;
    }

    /// <summary>
    /// The only required handler; the remaining outcome handlers below are empty by default.
    /// </summary>
    public abstract void HandleSuccessful();

    public virtual void HandleBadRequest()
    {
    }

    public virtual void HandleFailure()
    {
    }

    public virtual void HandleTimeout()
    {
    }

    public virtual void HandleNotFound()
    {
    }

    public virtual void HandleUnderMaintenance()
    {
    }

    public virtual void HandleBadResponse()
    {
    }

    public virtual void HandleLatency()
    {
    }
  }
}
