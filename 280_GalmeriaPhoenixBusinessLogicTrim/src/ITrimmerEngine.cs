/*
 * Declares what a trimmer engine offers: finding TrimmerLocator values by query strings or by
 * invalidity, fetching trimmers, matrix trimmers and metadata for locators, running actions into a
 * TrimmerActionResult, and synchronizing trimmers from a StrictSide source. Every member takes a
 * TrimmerParameter first as the context for the call.
 */
using System;
using Galmeria.Phoenix;
// using Galmeria.Phoenix.BusinessLogic.GeneralPurpose;
// using Galmeria.Phoenix.Sessions;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    public interface ITrimmerEngine
    {
        TrimmerLocator[] QueryTrimmerLocator(TrimmerParameter trimmerParameter, params String[] query);
        TrimmerLocator[] GetInvalidTrimmerLocators(TrimmerParameter trimmerParameter);
        Trimmer[] GetTrimmers(TrimmerParameter trimmerParameter, params TrimmerLocator[] trimmerLocator);
        MatrixTrimmer[] GetMatrixTrimmers(TrimmerParameter trimmerParameter, params TrimmerLocator[] trimmerLocator);
        /// <summary>
        /// Takes a plain array rather than params, so the locators must be passed as one array.
        /// </summary>
        MatrixTrimmer<T>[] GetMatrixTrimmers<T>(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator) 
            where T : TrimmerPropertiesBase;
        TrimmerActionResult Execute(TrimmerParameter trimmerParameter, params TrimmerAction[] actions);
        TrimmerActionResult Execute(TrimmerParameter trimmerParameter, params MatrixTrimmerAction[] actions);

        TrimmerMetaData[] GetTrimmerMetaData(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator);

        void SynchronizeTrimmers(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator, StrictSide source);
    }
}
