using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Allows to operate on a timer.
/// </summary>
public interface ITimer
{
    /// <summary>
    /// Occurs when an adjustable interval has elapsed.
    /// </summary>
    event EventHandler Elapsed;

    /// <summary>
    /// Starts the timer.
    /// </summary>
    void Start();

    /// <summary>
    /// Stops the timer.
    /// </summary>
    void Stop();

    /// <summary>
    /// Stops the timer and removes the callback if there is any.
    /// </summary>
    void Cleanup();
}

/// <summary>
/// Allows to provide a timer.
/// </summary>
public interface ITimerProvider
{
    /// <summary>
    /// Creates a <see cref="DispatcherTimer"/> with the specified interval.
    /// </summary>
    /// <param name="interval">Time between timer ticks</param>
    /// <returns><see cref="ITimer"/> encapsulating a <see cref="DispatcherTimer"/>.</returns>
    ITimer CreateDispatcherTimer(TimeSpan interval);

    /// <summary>
    /// Creates a <see cref="DispatcherTimer"/> with the specified interval.
    /// </summary>
    /// <param name="interval">Time between timer ticks</param>
    /// <param name="priority">The priority of this DispatcherTimer.</param>
    /// <returns><see cref="ITimer"/> encapsulating a <see cref="DispatcherTimer"/>.</returns>
    ITimer CreateDispatcherTimer(TimeSpan interval, DispatcherPriority priority);
}
