/*
 * Wraps a sequence of sessionable counters, keeping only those that have a session id and match
 * one sampling type. Enumeration passes straight through to the filtered sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public class SessionableCounters : IEnumerable<ISessionable>
{
    private readonly IEnumerable<ISessionable> _counters;

    /// <summary>
    /// Private, so instances are only made by OfSamplingType, which applies both filters.
    /// </summary>
    private SessionableCounters(IEnumerable<ISessionable> counters)
    {
        _counters = counters;
    }

    public static SessionableCounters OfSamplingType(IEnumerable<ISessionable> counters, SamplingType samplingType)
    {
        // Counters without an id are dropped because later steps read SessionIncrementalId.Value.
        return counters.Where(x => x.SessionIncrementalId != null)
            .Where(x => x.SamplingType == samplingType)
            .To(x => new SessionableCounters(x));
    }

    public IEnumerator<ISessionable> GetEnumerator()
    {
        return _counters.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
