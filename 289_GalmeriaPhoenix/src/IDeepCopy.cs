namespace Galmeria.Phoenix;

/// <summary>
/// Callers get an object back and must cast it to the concrete type themselves.
/// </summary>
public interface IDeepCopy
{
    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public object Copy();
}
