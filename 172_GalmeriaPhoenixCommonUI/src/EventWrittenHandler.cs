/*
 * Callback shape taking an event's name and its details, both as strings.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public delegate void EventWrittenHandler(string eventName, string eventDetails);
}
