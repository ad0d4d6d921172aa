/*
 * Declares a session-keyed cache accessor for trimmer data. It covers plain, prescribed, matrix,
 * generic matrix and metadata trimmers, plus string query results. Path-addressed kinds pair a Get
 * with a Func-based Update that returns the stored array. Invalidation is by represcription cases
 * or by path.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    using System;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

    internal interface ITrimmerManagerCacheDataAccessor : IApplicationCacheDataAccessor
    {
        /// <summary>
        /// The path goes in and missingPath comes out beside the cached trimmers, so a lookup can
        /// report which path entries it lacks.
        /// </summary>
        bool GetCacheData(string fittingSessionId, string[] path, out Trimmer[] cachedData, out string[] missingPath);

        /// <summary>
        /// The factory takes no arguments, unlike the response accessor's, so it cannot be told
        /// which paths were missing.
        /// </summary>
        Trimmer[] UpdateCacheData(string fittingSessionId, Func<Trimmer[]> newDataFactory);

        bool GetCachePrescribedData(string fittingSessionId, string[] path, out Trimmer[] cachedData, out string[] missingPath);

        Trimmer[] UpdateCachePrescribedData(string fittingSessionId, Func<Trimmer[]> newDataFactory);

        bool GetCacheData(string fittingSessionId, string[] path, out MatrixTrimmer[] cachedData, out string[] missingPath);

        /// <summary>
        /// T must derive from TrimmerPropertiesBase. The matching UpdateCacheData&lt;T&gt; has the
        /// same constraint.
        /// </summary>
        bool GetCacheData<T>(string fittingSessionId, string[] path, out MatrixTrimmer<T>[] cachedData, out string[] missingPath)
            where T : TrimmerPropertiesBase;

        MatrixTrimmer[] UpdateCacheData(string fittingSessionId, Func<MatrixTrimmer[]> newDataFactory);

        MatrixTrimmer<T>[] UpdateCacheData<T>(string fittingSessionId, Func<MatrixTrimmer<T>[]> newDataFactory)
            where T : TrimmerPropertiesBase;

        bool GetCachePrescribedData(string fittingSessionId, string[] path, out MatrixTrimmer[] cachedData, out string[] missingPath);

        MatrixTrimmer[] UpdateCachePrescribedData(string fittingSessionId, Func<MatrixTrimmer[]> newDataFactory);

        bool GetCacheTrimmerMetaData(string fittingSessionId, string[] path, out TrimmerMetaData[] cachedData, out string[] missingPath);

        TrimmerMetaData[] UpdateCacheTrimmerMetaData(string fittingSessionId, Func<TrimmerMetaData[]> newDataFactory);

        /// <summary>
        /// Keyed by a query string instead of a path, with no missingPath out, so a lookup is
        /// all-or-nothing.
        /// </summary>
        bool GetCacheQueryData(string fittingSessionId, string query, out string[] cachedData);

        string[] UpdateCacheQueryData(string fittingSessionId, string query, Func<string[]> newDataFactory);

        void Invalidate(string fittingSessionId, ReprescriptionCases represcriptionCases);

        /// <summary>
        /// Drops entries by path within one session, as opposed to the represcription-based
        /// overload above.
        /// </summary>
        void Invalidate(string fittingSessionId, string[] path);
    }
}
