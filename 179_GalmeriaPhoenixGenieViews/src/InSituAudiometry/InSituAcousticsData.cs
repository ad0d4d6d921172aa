/*
 * Abstract base exposing two string keys that only subclasses can set.
 */
namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    public abstract class InSituAcousticsData
    {
        public string AcousticsTypeKey { get; protected set; }
        public string AcousticsKey { get; protected set; }
    }
}
