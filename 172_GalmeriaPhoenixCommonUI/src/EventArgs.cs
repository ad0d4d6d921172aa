/*
 * Generic EventArgs carrying one value. Its setter is private, so only the constructor assigns it.
 */
namespace Galmeria.Phoenix.CommonUI;

public class EventArgs<T> : EventArgs
{
    #region Constructors

    public EventArgs(T value)
    {
        Value = value;
    }

    #endregion // Constructors

    #region Properties

    public T Value { get; private set; }

    #endregion // Properties
}
