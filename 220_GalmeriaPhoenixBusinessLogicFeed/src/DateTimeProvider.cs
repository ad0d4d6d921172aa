/*
 * Exposes the current local time, read from DateTime.Now on every access, as a singleton
 * IDateTimeProvider export.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
[Export(typeof(IDateTimeProvider), IsSingleton=true)]
public class DateTimeProvider : IDateTimeProvider
{      
   public DateTime Now
   {
      get
      {
         return DateTime.Now;
      }
   }
}
}
