/*
 * Turns filtered counters into sessions by ordering them by session id and comparing each counter
 * with the one before it. The first becomes a LoneSession. For each later counter, wear and charge
 * times are differences of running totals, capped to the time between the two session ends.
 * Consecutive, uninterrupted ids give a SingularSession, and anything else gives a
 * NotStructuredSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public static class SessionableCountersExtensions
{
    public static IEnumerable<SessionBase> ToSessions(this SessionableCounters counters)
    {
        var iCounters = counters
            .OrderBy(x => x.SessionIncrementalId)
            .ToList();
        // The list makes the ordering run once, and empty input returns an empty sequence without
        // starting the iterator.
        return iCounters.Count == 0 ? Enumerable.Empty<SessionBase>() : ToSessionsIterator(iCounters);
    }

    private static IEnumerable<SessionBase> ToSessionsIterator(IEnumerable<ISessionable> sessionables,
        ISessionable? previousSessionable = null)
    {
        foreach (var counter in sessionables)
        {
            var session = CalculateSession(previousSessionable, counter);

            yield return session;

            previousSessionable = counter;
        }
    }

    private static SessionBase CalculateSession(ISessionable? previous, ISessionable current)
    {
        var lastCounterEnd = current.NativeSessionEnd;
        var readTimeError = current.MaxReadTimeError - current.ReadTimeErrorRestriction.ZeroIfNegative();

        if (previous == null)
        {
            return new LoneSession(current.SessionIncrementalId!.Value, lastCounterEnd, readTimeError);
        }

        var sessionId = current.SessionIncrementalId!.Value;
        #region WearTime calculations
        // OnTime and charge times are treated as running totals, so this session's share is the
        // difference from the previous counter; missing values count as zero.
        var wearTime = current.OnTime.GetValueOrDefault() - previous.OnTime.GetValueOrDefault();
        var currChargeTime = current.SumChargeTimes() - previous.SumChargeTimes();
        // due to PD-98424 this seems necessary
        var (calculatedWearTime, calculatedChargeTime) =
            ProperWearTimeCalculation(wearTime, currChargeTime, current, previous);
        #endregion
        var gap = current.SessionIncrementalId!.Value - previous.SessionIncrementalId!.Value;
        // Each skipped id adds a full MaxReadTimeError. For example, ids 5 then 8 give a gap of 3
        // and a total of 2 × MaxReadTimeError plus this session's end error.
        var gapTotalReadError = (gap - 1) * current.MaxReadTimeError + readTimeError;

        if (gap != 1 || current.InterruptedByFittingSession)
        {
            return new NotStructuredSession(
                sessionId,
                calculatedWearTime,
                calculatedChargeTime,
                lastCounterEnd,
                gapTotalReadError,
                readTimeError,
                gap
            );
        }

        return new SingularSession(sessionId,
            calculatedWearTime,
            calculatedChargeTime,
            lastCounterEnd,
            readTimeError);
    }

    public static TimeSpan SumChargeTimes(this ISessionable counter)
    {
        return counter.ChargeTime.GetValueOrDefault() + counter.ChargeTimeIdle.GetValueOrDefault() +
               counter.ChargeTimeRecovery.GetValueOrDefault();
    }

    private static (TimeSpan calculatedWearTime, TimeSpan calculatedChargeTime) ProperWearTimeCalculation(
        TimeSpan currWearTime,
        TimeSpan currChargeTime, ISessionable current, ISessionable previous)
    {
        // Null when either session end is unknown, and then the differences are returned
        // unchanged.
        var sessionLength = current.NativeSessionEnd - previous.NativeSessionEnd;
        if (sessionLength == null)
        {
            return (currWearTime, currChargeTime);
        }

        var realWearTime = currChargeTime + currWearTime;
        if (realWearTime <= sessionLength.Value)
        {
            return (currWearTime, currChargeTime);
        }

        // Any overshoot of wear plus charge beyond the session length is taken from charge time
        // first. For example, wear 5h, charge 3h and a 6h session give an overshoot of 2h, so
        // charge becomes 1h.
        var step1 = currChargeTime;
        var step2 = realWearTime;
        var step3 = step2 - sessionLength;
        var step4 = step1 - step3;

        var chargeTimeCorrection = step4!.Value;

        // When charge cannot absorb the overshoot, it goes to zero and the remainder comes off
        // wear time. For example, wear 8h, charge 1h and a 6h session give wear 6h.
        if (chargeTimeCorrection < TimeSpan.Zero)
        {
            currChargeTime = TimeSpan.Zero;
            currWearTime += chargeTimeCorrection; // im incrementing since charge time cant be negative
        }
        else
        {
            currChargeTime = chargeTimeCorrection;
        }

        return (currWearTime, currChargeTime);
    }
}
