/*
 * Holds the string keys and limits for adaptation manager data: the unit names, the keys for step
 * timing, step changes and start, end and current step, the mode and session keys, the three mode
 * names, and the step bounds.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	internal static class AdaptationManagerConstants
	{
		#region Definitions

		public const string AdaptationManagerUnit = "AdaptationManager";
		public const string AdaptationManagerGlobalUnit = "AdaptationManagerGlobal";
		public const string AdaptationTimePerStep = "AdaptationTimePerStep";
		public const string CurrentStepChange = "CurrentStepChange";
		public const string PrescribedStepChange = "PrescribedStepChange";
		public const string StartStep = "StartStep";
		public const string EndStep = "EndStep";
		public const string CurrentStep = "CurrentStep";
		public const string AdaptationMode = "Mode";
		public const string AdaptationSessionId = "SessionId";
		public const double MinStep = 1.0;
		public const double MaxStep = 3.0;
		/// <summary>
		/// These three strings equal the names of the Mode enum members Manual, Auto and Pause, so
		/// Enum.Parse on them gives those members.
		/// </summary>
		public const string ManualMode = "Manual";
		public const string AutoMode = "Auto";
		public const string PauseMode = "Pause";

		#endregion
	}
}
