/*
 * Reads an instrument key's generation string as a Version and compares it against a major.minor
 * threshold. A string that does not parse, including a single number such as "2", makes every
 * method here throw ArgumentException.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
   public static class InstrumentKeyExtensions
   {
      public static Version GetGeneration(this InstrumentKey instrumentKey)
      {
         if (Version.TryParse(instrumentKey.InstrumentGeneration, out var generation))
         {
            return generation;
         }
         throw new ArgumentException("The given generation could not be converted to a Version.");
      }

      public static bool IsGenerationOrLater(this InstrumentKey instrumentKey, int majorVersion, int minorVersion = 0)
      {
         return instrumentKey.GetGeneration() >= new Version(majorVersion, minorVersion);
      }

      public static bool IsGenerationEarlierThan(this InstrumentKey instrumentKey, int majorVersion, int minorVersion = 0)
      {
         // This is the exact negation of IsGenerationOrLater, so an unparsable generation throws
         // here too instead of returning true.
         return !instrumentKey.IsGenerationOrLater(majorVersion, minorVersion);
      }
   }
}
