/*
 * Keeps, for each side, the latest highlighted curve data and a show/hide flag per fitting session
 * and curve type, and hands that data to graph factories. It is exported as a singleton module.
 * Initialize subscribes both event handlers on the main thread, and those handlers are the only
 * writers of the two dictionaries. A data-changed event stores the data and publishes a UI update
 * suggestion only if the curve is shown. A toggle event stores the flag and always publishes one.
 * GetHighlightedAreaData returns stored data only when a true flag and data both exist; otherwise
 * it returns an empty placeholder curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.ApplicationCore.Events;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(IHighlightedAreaCurveCache), typeof(IPhoenixModule), IsSingleton = true)]
    public class HighlightedAreaCurveCache : Module, IHighlightedAreaCurveCache
    {
        /// <summary>
        /// Per-side map from session and curve type to the last data received; entries are
        /// overwritten and never removed.
        /// </summary>
        private readonly Sideable<Dictionary<CurveKey, HighlightedCurveData>> data = new Sideable<Dictionary<CurveKey, HighlightedCurveData>>
        {
            Left = new Dictionary<CurveKey, HighlightedCurveData>(),
            Right = new Dictionary<CurveKey, HighlightedCurveData>()
        };

        /// <summary>
        /// Per-side show flags. A key with no entry counts as hidden, so data that arrives before
        /// any toggle is stored but not shown.
        /// </summary>
        private readonly Sideable<Dictionary<CurveKey, bool>> curvesToShow = new Sideable<Dictionary<CurveKey, bool>>
        {
            Left = new Dictionary<CurveKey, bool>(),
            Right = new Dictionary<CurveKey, bool>()
        };

        [ImportingConstructor]
        public HighlightedAreaCurveCache(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both subscriptions run on the main thread, so the plain dictionaries are never
            // written concurrently by these handlers.
            SubscribeToEvent<HighlightedGraphCurveDataChangedEvent>(
                OnHighlightGraphAreaEvent,
                EventThread.MainThread);
            SubscribeToEvent<ToggleHighlightedCurveEvent>(
                OnToggleCurve,
                EventThread.MainThread);
        }

        /// <summary>
        /// Returns stored data only when the curve is shown and data exists. For example, if data
        /// was stored but the flag was never set or was set false, a new empty curve of the
        /// requested type comes back.
        /// </summary>
        public HighlightedCurveData GetHighlightedAreaData(string sessionId, StrictSide side, UiCurveType uiCurve)
        {
            var key = new CurveKey(sessionId, uiCurve);

            Dictionary<CurveKey, bool> curvesToShowSide = curvesToShow.Value(side);
            // TryGetValue leaves show false on a missing key, so an unknown key counts as hidden.
            bool isCurveShown = curvesToShowSide.TryGetValue(key, out bool show) && show;
            Dictionary<CurveKey, HighlightedCurveData> dataSide = data.Value(side);
            bool hasData = dataSide.TryGetValue(key, out HighlightedCurveData highlightedCurveData);

            if (isCurveShown && hasData)
            {
                return highlightedCurveData;
            }
            else
            {
                // Returning an empty curve of the requested type instead of null lets callers call
                // ToCurve on the result unconditionally.
                return new EmptyAreaCurve(uiCurve);
            }
        }

        private void OnHighlightGraphAreaEvent(HighlightedGraphCurveDataChangedEvent e)
        {
            string sessionId = e.FittingSessionId;
            StrictSide side = e.Side;
            HighlightedCurveData highlightedData = e.Data;
            // The key takes its curve type from the data itself, not from a separate event field.
            var key = new CurveKey(sessionId, highlightedData.CurveType);
            // The data is stored before the flag is checked, so a later toggle to shown finds the
            // latest data.
            data.Value(side)[key] = highlightedData;
            bool isCurveShown = curvesToShow.Value(side).TryGetValue(key, out bool show) && show;
            // Data for a hidden curve is stored silently; the redraw happens when the toggle
            // handler publishes its own update.
            if (isCurveShown)
            {
                var updateCurveUi = new UiCurvesUpdateSuggestedEvent
                {
                    FittingSessionId = sessionId,
                    Side = side,
                    CurvesToUpdate = new[] { highlightedData.CurveType }
                };
                PublishEvent(updateCurveUi);
            }
        }

        private void OnToggleCurve(ToggleHighlightedCurveEvent e)
        {
            string sessionId = e.FittingSessionId;
            StrictSide side = e.Side;
            UiCurveType uiCurve = e.CurveType;
            bool showCurve = e.ShowCurve;
            var key = new CurveKey(sessionId, uiCurve);

            // The flag is stored even when no data exists yet; reads then still return an empty
            // curve until data arrives.
            curvesToShow.Value(side)[key] = showCurve;
            // The update is published on both show and hide, so hiding triggers a redraw that
            // picks up the empty curve.
            var updateCurveUi = new UiCurvesUpdateSuggestedEvent
            {
                FittingSessionId = sessionId,
                Side = side,
                CurvesToUpdate = new[] { uiCurve }
            };
            PublishEvent(updateCurveUi);            
        }

        /// <summary>
        /// Value-equality dictionary key. Without these overrides, every new CurveKey would be a
        /// distinct key and every lookup would miss.
        /// </summary>
        private class CurveKey
        {
            private readonly string sessionId;
            private readonly UiCurveType curveType;

            public CurveKey(string sessionId, UiCurveType curveType)
            {
                this.sessionId = sessionId;
                this.curveType = curveType;
            }

            public override int GetHashCode()
            {
                // A null session id hashes as 0. For example, a null id with curve type value 3
                // gives 0 * 397 ^ 3 = 3.
                return ((sessionId != null ? sessionId.GetHashCode() : 0) * 397) ^ (int)curveType;
            }

            public override bool Equals(object obj)
            {
                var internalObj = obj as CurveKey;
                if (internalObj == null)
                {
                    return false;
                }
                // The static string.Equals treats two null session ids as equal, matching the hash
                // rule above.
                return string.Equals(sessionId, internalObj.sessionId) && curveType == internalObj.curveType;
            }
        }
        
        /// <summary>
        /// Placeholder data for hidden or missing curves.
        /// </summary>
        private class EmptyAreaCurve : HighlightedCurveData
        {
            private readonly UiCurveType type;

            public EmptyAreaCurve(UiCurveType type)
            {
                this.type = type;
            }

            public override Curve ToCurve(StrictSide side, GraphConfiguration configuration = null)
            {
                // Both point sequences are empty and markers are off. The curve type string is the
                // enum name.
                return new AreaCurve(Enumerable.Empty<GraphPoint>(), Enumerable.Empty<GraphPoint>())
                {
                    DisplayMarkers = false,
                    Side = side,
                    CurveType = type.ToString()
                };
            }
        }
    }
}
