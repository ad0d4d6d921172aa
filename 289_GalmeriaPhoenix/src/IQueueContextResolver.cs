namespace Galmeria.Phoenix;

/// <summary> 
/// Interface for resolving the queue context (strict locking) from a set of request arguments for a queued request. 
/// </summary> 
public interface IQueueContextResolver
{
    /// <summary> 
    /// Runs the logic that resolves the queue context to a string. 
    /// Returns null when no context can be resolved.
    /// </summary>
    string? ResolveContext(object[] arguments);
}
