/*
 * Supplies the current time through an interface instead of reading DateTime.Now directly.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    internal interface IDateTimeProvider
    {
        DateTime Now { get; }
    }
}
