namespace Galmeria.Phoenix.CommonUI.Support.Dispatcher;

/// <summary>
/// Service to wrap the WPF Dispatcher, for testability.
/// </summary>
public interface IDispatcherProvider
{
    /// <summary>
    /// The wrapped WPF Dispatcher, for callers that need the real object.
    /// </summary>
    System.Windows.Threading.Dispatcher UnderlyingDispatcher { get; }
}
