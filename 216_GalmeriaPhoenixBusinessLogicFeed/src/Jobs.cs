/*
 * Units of work for a per-session schedule. Each job holds its fitting session id, does its work
 * in Execute and reports completion through Done. IndicatorMeasurementJob calls the measurement
 * service synchronously and reports the result together with its side, while DelayJob only waits.
 * Because completion arrives through Done, callers chain the next step from that event.
 */
using System;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
#region

#endregion

internal abstract class ScheduleJobBase<T> where T : System.EventArgs
{
	protected ScheduleJobBase(string fittingSessionId)
	{
		FittingSessionId = fittingSessionId;
	}
	internal string FittingSessionId { get; set; }

	public abstract void Execute();

	public abstract event EventHandler<T> Done;
}

internal class IndicatorMeasurementJob : ScheduleJobBase<IndicatorEventArgs>
{
	private IFeedbackIndicatorMeasurement FeedbackIndicatorMeasurement { get; }

	/// <summary>
	/// Starts with an empty handler, so raising Done never depends on having a subscriber.
	/// </summary>
	public override event EventHandler<IndicatorEventArgs> Done =
		(_, _) => { };

	public IndicatorMeasurementJob(string fittingSessionId, IndicatorParameters indicatorParameters, StrictSide strictSide,
		IFeedbackIndicatorMeasurement feedbackIndicatorMeasurement) : base(fittingSessionId)
	{
		FeedbackIndicatorMeasurement = feedbackIndicatorMeasurement;
		StrictSide = strictSide;
		IndicatorParameters = indicatorParameters;
	}

	private StrictSide StrictSide { get; }
	private IndicatorParameters IndicatorParameters { get; }

	public override void Execute()
	{
		var result = FeedbackIndicatorMeasurement.GetFeedbackIndication(FittingSessionId, StrictSide, IndicatorParameters);
		// The event args carry the side and the result but leave FittingSessionId unset.
		Done?.Invoke(this, new IndicatorEventArgs()
		{
			IndicatorResult = result,
			Side = StrictSide
		});
	}
}

internal class DelayJob : ScheduleJobBase<EventArgs>
{
	private int SleepTimeMs { get; }
	public override event EventHandler<EventArgs> Done =
		(_, _) => { };

	public DelayJob(string fittingSessionId, int sleepMs) : base(fittingSessionId)
	{
		SleepTimeMs = sleepMs;
	}

	/// <summary>
	/// Returns at the await; Done is raised after SleepTimeMs has elapsed.
	/// </summary>
	public override async void Execute()
	{
		await Task.Delay(SleepTimeMs);
		Done?.Invoke(this, EventArgs.Empty);
	}
}

internal class SideEventArgs : System.EventArgs
{
	public string FittingSessionId { get; set; }
	public StrictSide Side { get; set; }
}

internal class IndicatorEventArgs : SideEventArgs
{
	public string IndicatorResult { get; set; }
}
