/*
 * Turns trimmer query strings into trimmers, or into locator path strings, for a session. Every
 * query first has its active-program part replaced with the session's active program id.
 * GetTrimmers parses each query into a locator, sends all unparseable queries to the engine in one
 * batch, then fetches trimmers for all locators. QueryTrimmerPaths sends one query to the engine
 * and returns each locator as text. A null session gives an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    internal static class TrimmersUtils
    {
        internal static Trimmer[] GetTrimmers(SessionData session, string[] queries, ITrimmerEngine trimmerEngine)
        {
            if (session == null)
            {
                return Array.Empty<Trimmer>();
            }

            // Directly parsed locators come first in the list, followed by the engine's query
            // results.
            var locators = ConvertToLocators(session, queries, trimmerEngine);
            var parameter = new TrimmerParameter(session);
            var result = trimmerEngine.GetTrimmers(parameter, locators.ToArray());
            // Null trimmers are dropped, so the result can be shorter than the locator list.
            return result.Where(trimmer => trimmer != null).ToArray();
        }

        internal static string[] QueryTrimmerPaths(SessionData session, string query, ITrimmerEngine trimmerEngine)
        {
            if (string.IsNullOrEmpty(query))
            {
                return Array.Empty<string>();
            }

            if (session == null)
            {
                return Array.Empty<string>();
            }

            // The replacement must happen before querying, so the engine sees a concrete program
            // id.
            query = ProgramHelper.ReplaceActiveProgram(query, ProgramHelper.GetActiveProgramId(session));

            var parameter = new TrimmerParameter(session);
            var locators = trimmerEngine.QueryTrimmerLocator(parameter, new string[] { query });
            if (locators == null)
            {
                return Array.Empty<string>();
            }
            // Each returned locator becomes one path, in the engine's order.
            var paths = new string[locators.Length];
            for (int i = 0; i < locators.Length; i++)
            {
                paths[i] = locators[i].ToString();
            }
            return paths;
        }

        private static List<TrimmerLocator> ConvertToLocators(SessionData sessionData, IEnumerable<string> queries, ITrimmerEngine trimmerEngine)
        {
            List<TrimmerLocator> result = new List<TrimmerLocator>();
            List<string> resultQueries = new List<string>();
            ProgramId activeProgramId = ProgramHelper.GetActiveProgramId(sessionData);
            foreach (string query in queries)
            {
                string withActiveProgram = ProgramHelper.ReplaceActiveProgram(query, activeProgramId);
                // A query that parses into a valid locator is used as is, with no engine call.
                TrimmerLocator locator = Locator<ProgramSlot, TrimmerLocator>.Parse(withActiveProgram);
                if (locator.IsValid())
                {
                    result.Add(locator);
                }
                else
                {
                    // Invalid ones are collected so the engine is called once for all of them.
                    resultQueries.Add(withActiveProgram);
                }
            }

            // When every query parsed, the engine is not called at all.
            if (resultQueries.Any())
            {
                TrimmerParameter parameter = new TrimmerParameter(sessionData);
                TrimmerLocator[] queryResult = trimmerEngine.QueryTrimmerLocator(parameter, resultQueries.ToArray());
                // A null result from the engine counts as no match; GetTrimmers filters only null
                // trimmers.
                if (queryResult != null)
                {
                    result.AddRange(queryResult);
                }
            }

            return result;
        }
    }
}
