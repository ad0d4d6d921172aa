/*
 * Finds read-only trimmers whose values agree between a source and a target session and returns
 * their locators. Each session's read-only trimmers are fetched from the trimmer engine, either
 * all of them or a fixed set of matrix trimmers. The source list is then intersected with the
 * target list using an equality comparer that is given the program transfer map. That comparer
 * tests values exactly for plain trimmers and within a tolerance for matrix trimmers. The returned
 * locators come from the source trimmers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Compare and match session trimmers
/// </summary>
[Export(new Type[] { typeof(ISessionTrimmerComparer)}, IsSingleton = true)]
public class SessionTrimmerComparer : ISessionTrimmerComparer
{
    private readonly ITrimmerEngine trimmerEngine;
    // Wildcard query selecting every trimmer locator.
    private readonly string[] getAllTrimmersQuery = new[] { "*" };
    // Only these matrix trimmer paths are compared by the matrix variant.
    private readonly string[] getTransferRelevantMatrixTrimmersQuery = new[]
    {
        // Paradigm 2 and 3
        "Unit=Tinnitus\\Name=MaxWearingTime",
        "Unit=Tinnitus\\Name=MaxWearingTimeMaxVC",

        // SVM 1+
        "Name=ReserveGain"
    };

    // Supplies the locator and an equality test on Value to the base comparer, which also receives
    // the program transfer map; two null trimmers count as matching.
    private class TrimmerValuesEqualityComparer : TrimmerEqualityComparer<Trimmer>
    {
        public TrimmerValuesEqualityComparer(ProgramTransferMap map)
            : base(map)
        {
        }

        protected sealed override TrimmerLocator ExtractLocator(Trimmer item) => item.Locator;

        protected override bool ValuesMatch(Trimmer x, Trimmer y)
            => x?.Value == y?.Value;
    }

    private class MatrixTrimmerValuesEqualityComparer : TrimmerEqualityComparer<MatrixTrimmer>
    {
        private readonly double precision;

        /// <summary>
        /// The default precision is an absolute per-element tolerance of 1e-5, the value the public
        /// method uses.
        /// </summary>
        public MatrixTrimmerValuesEqualityComparer(ProgramTransferMap map, double precision = 1e-5)
            : base(map)
        {
            this.precision = precision;
        }

        protected sealed override TrimmerLocator ExtractLocator(MatrixTrimmer item) => item.Locator;

        /// <summary>
        /// Frequencies, crossover frequencies and the two-dimensional values must all match; a null
        /// trimmer matches only another null.
        /// </summary>
        protected override bool ValuesMatch(MatrixTrimmer x, MatrixTrimmer y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            return
                ArraysMatch(x.Frequencies, y.Frequencies) &&
                ArraysMatch(x.CrossoverFrequencies, y.CrossoverFrequencies) &&
                ArraysMatch(x.Value, y.Value);
        }

        /// <summary>
        /// Null arrays match only each other, lengths must be equal, and each element may differ by
        /// at most precision: 1.000001 and 1.000009 differ by 8e-6 and match, while 1.0 and 1.00002
        /// do not.
        /// </summary>
        private bool ArraysMatch(double[] a, double[] b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }

            if (a.Length != b.Length)
            {
                return false;
            }

            for (var i = 0; i < a.Length; i++)
            {
                if (Math.Abs(a[i] - b[i]) > precision)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares row by row with the one-dimensional overload, so rows of different length fail.
        /// </summary>
        private bool ArraysMatch(double[][] a, double[][] b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }

            if (a.Length != b.Length)
            {
                return false;
            }

            for (var i = 0; i < a.Length; i++)
            {
                if (!ArraysMatch(a[i], b[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    [ImportingConstructor]
    public SessionTrimmerComparer(ITrimmerEngine trimmerEngine)
    {
        // A missing engine fails at construction rather than on first use.
        this.trimmerEngine = trimmerEngine ?? throw new ArgumentNullException(nameof(trimmerEngine));
    }

    public IReadOnlyCollection<TrimmerLocator> ExtractMatchingReadonlyTrimmerLocators(SessionData sourceSession, SessionData targetSession, ProgramTransferMap programTransferMap)
    {
        if (programTransferMap == null)
        {
            throw new ArgumentNullException(nameof(programTransferMap));
        }

        var sourceTrimmers = GetReadonlyTrimmerPaths(sourceSession);
        // An empty source returns early, so the target session is not queried.
        if (!sourceTrimmers.Any())
        {
            return Array.Empty<TrimmerLocator>();
        }

        var targetTrimmers = GetReadonlyTrimmerPaths(targetSession);
        if (!targetTrimmers.Any())
        {
            return Array.Empty<TrimmerLocator>();
        }

        // Intersect keeps source order and drops source trimmers the comparer deems duplicates.
        return sourceTrimmers
            .Intersect(targetTrimmers, new TrimmerValuesEqualityComparer(programTransferMap))
            .Select(x => x.Locator)
            .ToArray();
    }

    public IReadOnlyCollection<TrimmerLocator> ExtractMatchingReadonlyTransferRelevantMatrixTrimmerLocators(
        SessionData sourceSession, SessionData targetSession, ProgramTransferMap programTransferMap)
    {
        if (programTransferMap == null)
        {
            throw new ArgumentNullException(nameof(programTransferMap));
        }

        var sourceTrimmers = GetRelevantReadonlyMatrixTrimmerPaths(sourceSession);
        if (!sourceTrimmers.Any())
        {
            return Array.Empty<TrimmerLocator>();
        }

        var targetTrimmers = GetRelevantReadonlyMatrixTrimmerPaths(targetSession);
        if (!targetTrimmers.Any())
        {
            return Array.Empty<TrimmerLocator>();
        }

        return sourceTrimmers
            .Intersect(targetTrimmers, new MatrixTrimmerValuesEqualityComparer(programTransferMap))
            .Select(x => x.Locator)
            .ToArray();
    }

    internal List<Trimmer> GetReadonlyTrimmerPaths(SessionData sessionData)
    {
        if (sessionData == null)
        {
            throw new ArgumentNullException(nameof(sessionData));
        }

        // Locators are resolved first from the query, then the trimmers are fetched for them; the
        // pattern filters out null entries as well as writable trimmers.
        var parameter = new TrimmerParameter(sessionData);
        return trimmerEngine.GetTrimmers(
            parameter,
            trimmerEngine.QueryTrimmerLocator(parameter, getAllTrimmersQuery))
            .Where(x => x is { IsReadOnly: true }).ToList();
    }

    internal List<MatrixTrimmer> GetRelevantReadonlyMatrixTrimmerPaths(SessionData sessionData)
    {
        if (sessionData == null)
        {
            throw new ArgumentNullException(nameof(sessionData));
        }

        var parameter = new TrimmerParameter(sessionData);
        // Same steps as GetReadonlyTrimmerPaths, restricted to the transfer-relevant matrix query.
        return trimmerEngine.GetMatrixTrimmers(
            parameter,
            trimmerEngine.QueryTrimmerLocator(parameter, getTransferRelevantMatrixTrimmersQuery))
            .Where(x => x is { IsReadOnly: true }).ToList();
    }
}
