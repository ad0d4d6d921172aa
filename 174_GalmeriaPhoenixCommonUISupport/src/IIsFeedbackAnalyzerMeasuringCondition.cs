namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// The UI condition "IsFeedbackAnalyzerMeasuring": enabled while the feedback analyzer measures.
/// </summary>
public interface IIsFeedbackAnalyzerMeasuringCondition : IUIConditionContainer
{
}
