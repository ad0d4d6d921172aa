/*
 * Holds the in-situ audiometry state for one ear side, building its graph through the graph side
 * data factory and passing it to the shared side data base. Activation and each change of
 * simulation mode set up the stimulus and reset the acoustics data, which stays null here unless a
 * subclass overrides InitializeAcousticsData. Start level and arrow key direction are read from
 * preferences each time they are asked for.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    [Export(typeof(InSituAudiometrySideData))]
    public class InSituAudiometrySideData : CommonIsaSideData
    {
        [ImportingConstructor]
        public InSituAudiometrySideData(StrictSide side, AudiometrySource audiometrySource, double soundLevelSafetyLimit,
            InSituAudiogramGenieGraphSideData.Factory graphSideDataFactory,
            Lazy<IEventAggregator> eventAggregator, Lazy<IPreferenceManager> preferenceManager,
            Lazy<ISelectionSupport> selectionSupport) :
            base(side, audiometrySource, graphSideDataFactory(side, audiometrySource, soundLevelSafetyLimit), eventAggregator,
                preferenceManager, selectionSupport)
        {
        }

        [ImportingFactory]
        public delegate InSituAudiometrySideData Factory(StrictSide side, AudiometrySource audiometrySource,
            double soundLevelSafetyLimit);

        [LanguageChangeAware]
        public InSituAcousticsData AcousticsData { get => GetBackingValue<InSituAcousticsData>(); set => SetBackingValue(value); }

        public override void OnActivate()
        {
            base.OnActivate();

            InitializeStimulus();
            InitializeAcousticsData();
        }

        public void RemoveStimulusPoint()
        {
            Graph.RemoveStimulusPoint();
        }

        protected override double GetHtlStartLevelValue(AudiogramPoint point1K)
        {
            HtlStartLevel htlStartLevel = PreferenceManager.Value.GetPreference<HtlStartLevel>(CommonIsaPreferencePaths.HtlStartLevelPath);
            // Adds the preferred start offset to the 1 kHz threshold and caps the sum at 80; a
            // threshold of 60 with an offset of 30 gives 90, so 80 is used.
            return Math.Min(80, point1K.Value + htlStartLevel.GetNumericValue());
        }

        protected override bool GetStimulusLevelInvertedConfiguration()
        {
            // True only for the setting where the down arrow decreases decibels; any other setting
            // gives false.
            return PreferenceManager.Value.GetPreference<ArrowKeyConfig>(CommonIsaPreferencePaths.ArrowKeyConfigPath)
                   == ArrowKeyConfig.DownDecreasesDecibels;
        }

        protected override void OnIsInSimulationModeChanged()
        {
            base.OnIsInSimulationModeChanged();

            // Only the current graph has its stimulus touched: entering simulation removes the
            // stimulus point, leaving it sets the stimulus up again.
            if (Graph.IsCurrent)
            {
                if (IsInSimulationMode)
                {
                    RemoveStimulusPoint();
                }
                else
                {
                    InitializeStimulus();
                }
            }

            // Runs whether or not the graph is current.
            InitializeAcousticsData();
        }

        protected virtual void InitializeAcousticsData()
        {
            AcousticsData = null;
        }
    }
}
