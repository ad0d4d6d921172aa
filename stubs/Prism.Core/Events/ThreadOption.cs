// Stand-in for Prism.Core (Prism.Events): only the members the project calls.
namespace Prism.Events
{
    /// <summary>Where a subscriber is called when an event is published.</summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
