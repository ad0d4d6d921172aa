namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   internal partial class ExperienceChangeMergeCase
   {
      /// <summary>
      /// The general product-register unit of the adaptation manager.
      /// </summary>
      private const string AdaptationManagerGlobalUnitName = "AdaptationManagerGlobal";

      /// <summary>
      /// The properties of the adaptation manager's general unit.
      /// </summary>
      private static class AMGlobalProperties
      {
         public const string CurrentStep = "CurrentStep";
         public const string StartStep = "StartStep";
         public const string Mode = "Mode";
      }
   }
}
