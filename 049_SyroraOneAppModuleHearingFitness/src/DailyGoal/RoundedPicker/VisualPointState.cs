/*
 * Three string constants whose values come from nameof, so each equals its own identifier, e.g.
 * Marked is "Marked".
 */
namespace Syrora.OneApp.Module.HearingFitness.UI.DailyGoal.RoundedPicker
{
    static class VisualPointState
    {
        public const string Marked = nameof(Marked);
        public const string Unmarked = nameof(Unmarked);
        public const string Selected = nameof(Selected);
    }
}
