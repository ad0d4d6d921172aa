/*
 * Wraps a navigate-to-state command and exposes whether navigation is running.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Notification
{
  public interface INavigateToStateCommandWrapper
  {
    public bool IsNavigatingToState { get; }
    public void Execute();
  }
}
