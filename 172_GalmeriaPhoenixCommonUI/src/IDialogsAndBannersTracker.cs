/*
 * Reports whether any dialog or banner is currently open.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IDialogsAndBannersTracker
    {
        bool IsAnyOpen { get; }
    }
}
