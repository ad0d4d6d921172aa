/*
 * Supplies today's date and the current time through an interface instead of static clock calls.
 */
using System;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IDateTimeProvider
{
    DateTime GetToday();

    DateTime GetNow();
}
