/*
 * Supplies the curves and axes for one ear side of an audiogram graph, built on
 * AudiogramGraphSideBase. UpdateGraphData rebuilds the curve list from AudiogramSet, with one
 * curve for each audiogram type that holds points. CreateCurve turns each point list into an
 * AudiogramCurve, and the curve's type name also forms its tooltip and label key. The config and
 * preference services are wrapped in Lazy, so they are resolved only when UpdateGraphData or
 * UpdateAxesData first reads .Value.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.Application.ApplicationCore;
using System.Collections.Generic;
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
    public class AudiogramGraphSideData : AudiogramGraphSideBase
    {
        private readonly Lazy<IAudiogramGraphConfig> audiogramGraphConfig;
        private readonly Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport;

        public AudiogramGraphSideData(StrictSide strictSide, AudiogramSource audiogramSource, Lazy<IEventAggregator> eventAggregator, Lazy<IPreferenceManager> preferenceManager, Lazy<IAudiogramGraphConfig> audiogramGraphConfig, Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport)
          : base(strictSide, audiogramSource)
        {
            AspectRatioProvider = new AudiogramAspectRatioProvider(eventAggregator, preferenceManager);
            this.audiogramGraphConfig = audiogramGraphConfig;
            this.audiogramPreferenceSupport = audiogramPreferenceSupport;
        }

        public override IEnumerable<AudiogramType> AudiogramTypes =>
            AudiogramSupport.AudiologicalConstants.AudiogramTypes/*.Where(type => type != AudiogramType.MPo): 174's AudiogramType holds no MPo*/;

        protected override void UpdateGraphData()
        {
            // Clearing first means a type that has become empty loses its curve instead of keeping
            // a stale one.
            Curves.Clear();
            AudiogramTypes.ForEach(type =>
            {
                var displayCurvePoint = audiogramGraphConfig.Value.DisplayAudiogramPoints(type);
                if (!AudiogramSet[type].Any()) return;
                UpdateCurve(type.ToString(), AudiogramSet[type], displayCurvePoint);
            });
        }

        protected override Curve CreateCurve(List<GraphPoint> graphPoints, string curveType, bool displayCurvePoints)
        {
            return new AudiogramCurve(graphPoints, ToolTipResolver.GetAudiogramToolTip(curveType))
            {
                CurveType = curveType,
                Side = Side,
                LabelKey = "String.Common.AudiogramType." + curveType,
                DisplayMarkers = displayCurvePoints,
            };
        }

        /// <summary>
        /// Yields true only when the selected type's audiogram exists, has a point at the frequency
        /// nearest the clicked X, and that point's tag differs by ordinal comparison; e.g. a click
        /// near 1000 Hz with stored tag "A" and tag "B" gives true, while no point there gives
        /// false.
        /// </summary>
        protected override bool IsMeasurementPointTagDifferentThan(string tag)
        {
            var differentThanOldTag = false;

            var audiogram = AudiogramSet[SelectedAudiogramType];
            if (audiogram == null)
            {
                return false;
            }

            var nearestFrequency = FindNearestFrequency(ClickedPoint.X);
            if (audiogram.ContainsPoint(nearestFrequency))
            {
                differentThanOldTag = !string.Equals((audiogram.GetPoint(nearestFrequency))?.MeasurementPointTag, tag);
            }
            return differentThanOldTag;
        }

        public override void UpdateAxesData()
        {
            base.UpdateAxesData();
            XAxis.LabelKey = "String.Common.Graph.Axis.Hz";
            // The major Y step is read from the user's scale-line preference each time the axes
            // are rebuilt.
            YAxis.MajorStep = audiogramPreferenceSupport.Value.GetAudiogramScaleLines();
            YAxis.LabelKey = "String.Common.Decibel.Hl";
        }
    }
}
