/*
 * WCF service contract whose single operation returns a feedback indication string for one session
 * side, given prepared indicator parameters.
 */
using System.ServiceModel;

// ReSharper disable once CheckNamespace

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

[ServiceContract]
public interface IFeedbackIndicatorMeasurement
{
	[OperationContract]
	string GetFeedbackIndication(string fittingSessionId, StrictSide strictSide, IndicatorParameters indicatorParameters);
}
