/*
 * Price point check states, from Unknown at 0 to Unavailable at 3.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public enum PricePointStatus
    {
        Unknown,
        CheckInProgress,
        Available,
        Unavailable
    }
}
