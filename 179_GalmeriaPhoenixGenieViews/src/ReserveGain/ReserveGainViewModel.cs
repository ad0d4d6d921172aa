/*
 * Shows one side's reserve gain trimmer to a view: its limits, its current value, a 0 to 4 step
 * index, how many minimum-delta steps fit in the range, whether a trimmer was found, and a
 * localized text of the current value. Configure sets the side, and it should run before
 * Initialize because UpdateUi checks for an instrument and builds trimmer paths by that side.
 * UpdateUi reads the first ReserveGain trimmer of the VolumeControl unit in the active program of
 * the first active acoustics session. It runs again on trimmer, program, instrument settings and
 * temporary session events. Setting CurrentValue also rebuilds the formatted text.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieCustomControls;
using System;
// using Phoenix.CoreContracts.Infrastructure;
// using Phoenix.Config.Contracts;

using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.ReserveGain
{
    [Export(typeof(ReserveGainViewModel), IsSingleton = false)]
    public class ReserveGainViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// All services are Lazy, so they are only resolved the first time Value is read.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        [ImportingConstructor]
        public ReserveGainViewModel(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport)
            : base(viewModelSupport)
        {
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.temporarySessionManager = temporarySessionManager;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Used for the instrument check, for the trimmer path query, and, through ToString, to
        /// filter changed trimmer paths by their Side part.
        /// </summary>
        public StrictSide Side
        {
            get { return GetBackingValue<StrictSide>(); }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// CurrentValue rendered with the localized "String.ReserveGain.Format(Value)" format in
        /// the current culture.
        /// </summary>
        public string CurrentValueInDb
        {
            get
            {
                return GetBackingValue<string>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        public double MinValue
        {
            get
            {
                return GetBackingValue<double>();
            }

            private set
            {
                SetBackingValue(value);
            }

        }

        public double MaxValue
        {
            get
            {
                return GetBackingValue<double>();
            }

            private set
            {
                SetBackingValue(value);
            }

        }

        /// <summary>
        /// The setter also rebuilds CurrentValueInDb, so the text follows every value read from the
        /// trimmer.
        /// </summary>
        public double CurrentValue
        {
            get
            {
                return GetBackingValue<double>();
            }

            private set
            {
                SetBackingValue(value);
                UpdateReserveGainValueInDb();
            }
        }

        /// <summary>
        /// Position of CurrentValue on a 0 to MaxReserveGainSteps scale, as computed by
        /// CalculateReserveGainStep.
        /// </summary>
        public int ReserveGainStep
        {
            get
            {
                return GetBackingValue<int>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Number of whole MinDelta steps between MinValue and MaxValue, or 0 when either is
        /// unusable.
        /// </summary>
        public int NumberOfSteps
        {
            get
            {
                return GetBackingValue<int>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// True after a trimmer was found and false when none was. It is left unchanged when the
        /// side has no instrument, because UpdateUi returns before touching it.
        /// </summary>
        public bool IsControlAvailable
        {
            get
            {
                return GetBackingValue<bool>();
            }
            private set
            {
                SetBackingValue(value);
            }
        }


        /// <summary>
        /// Queried again on every access, so handlers compare events against whichever acoustics
        /// session is active at that moment.
        /// </summary>
        private string FittingSessionId => temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.Acoustics);

        /// <summary>
        /// The explicit format call covers the case where UpdateUi returns early and never sets
        /// CurrentValue.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            UpdateUi(FittingSessionId);
            UpdateReserveGainValueInDb();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            this.SubscribeToEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            this.SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            this.SubscribeToEvent<SessionDataChangedEvent>(OnSessionDataChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            UnsubscribeFromEvent<SessionDataChangedEvent>(OnSessionDataChanged);
            base.UnsubscribeFromEvents();
        }

        protected override void OnInstrumentSettingsRequerySuggested(Application.ApplicationCore.InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Events for other sessions are ignored.
            if (eventData.FittingSessionId == FittingSessionId)
            {
                UpdateUi(eventData.FittingSessionId);
            }
        }

        /// <summary>
        /// Only stores the side. UpdateUi does not run here, so values refresh on the next
        /// Initialize or event.
        /// </summary>
        public void Configure(StrictSide side)
        {
            Side = side;
        }

        [LanguageChangeAware]
        private void UpdateReserveGainValueInDb()
        {
            var format = PhoenixStringExtension.GetString("String.ReserveGain.Format(Value)");
            CurrentValueInDb = string.Format(CultureInfo.CurrentCulture, format, CurrentValue);
        }


        /// <summary>
        /// Size of the ReserveGainStep scale. With 4, the step ranges from 0 at MinValue to 4 at
        /// MaxValue.
        /// </summary>
        private static int MaxReserveGainSteps = 4;

        private void UpdateUi(string sessionId, string[] changedTrimmerPaths = null)
        {
            // With no instrument on this side, every property keeps its previous value.
            if (!selectionSupport.Value.HasInstrument(Side))
                return;

            var trimmer = GetTrimmer(sessionId, changedTrimmerPaths);

            if (trimmer != null)
            {
                MinValue = GetFirstOrDefault(trimmer.MinLimit);
                MaxValue = GetFirstOrDefault(trimmer.MaxLimit);
                // Limits are set first so they are ready for the step calculation that follows.
                // This setter also refreshes CurrentValueInDb.
                CurrentValue = GetFirstOrDefault(trimmer.Value);
                ReserveGainStep = CalculateReserveGainStep(MinValue, MaxValue, CurrentValue, MaxReserveGainSteps);
                NumberOfSteps = CalculateNumberOfSteps(MinValue, MaxValue, trimmer.MinDelta);
                IsControlAvailable = true;
            }
            else
            {
                IsControlAvailable = false;
            }
        }

        private MatrixTrimmer GetTrimmer(string sessionId, string[] changedTrimmerPaths)
        {
            // With no paths from an event, this queries the active program slot for this side. Paths from
            // OnTrimmerChanged are already limited to the active slot.
            var trimmerPaths = changedTrimmerPaths ?? trimmerManager.Value.QueryTrimmerPaths(sessionId, TrimmerPath.Create(SystemPart.Program, Side, programManager.Value.GetActiveProgram(sessionId), "VolumeControl", "ReserveGain"));
            // A null result yields null, and an empty sequence also yields null through
            // FirstOrDefault; either way the control becomes unavailable.
            var trimmers = trimmerManager.Value.GetMatrixTrimmers(sessionId, trimmerPaths);
            if (trimmers == null)
                return null;

            return trimmers.FirstOrDefault();
        }

        /// <summary>
        /// Trimmer data is a matrix, and only its first cell is used. A null or empty outer or
        /// first inner array gives 0.
        /// </summary>
        private static double GetFirstOrDefault(double[][] matrix)
        {
            if (matrix != null && matrix.Length > 0
                && matrix[0] != null && matrix[0].Length > 0)
            {
                return matrix[0][0];
            }

            return 0;
        }

        /// <summary>
        /// Truncates toward zero. With min 0, max 20 and minDelta 3, 20 / 3 = 6.67 gives 6; with
        /// minDelta 1 it gives 20.
        /// </summary>
        private static int CalculateNumberOfSteps(double minValue, double maxValue, double minDelta)
        {
            var width = maxValue - minValue;

            // Avoid dividing by 0 or negatives
            if (minDelta <= 0 || double.IsInfinity(minDelta))
                return 0;

            if (width <= 0 || double.IsInfinity(width))
                return 0;

            return (int)(width / minDelta);
        }

        /// <summary>
        /// Truncates toward zero. With min 0, max 20 and current 15, 15 / 20 * 4 = 3; a current of
        /// 20 gives 4. Equal limits give 0 instead of dividing by zero.
        /// </summary>
        private static int CalculateReserveGainStep(double minValue, double maxValue, double currentValue, int maxSteps)
        {
            var scaledValue = maxValue - minValue != 0 ?
                ((currentValue - minValue) / (maxValue - minValue)) * maxSteps :
                0;
            return (int)scaledValue;
        }

        /// <summary>
        /// The active program may have changed, so the trimmer paths are queried again for the new
        /// program.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == FittingSessionId)
            {
                UpdateUi(e.FittingSessionId);
            }
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId == FittingSessionId)
            {
                // The active program as a locator name, to compare with the ProgramSlot part of
                // each changed path.
                var currentSlot = programManager.Value.GetActiveProgram(e.FittingSessionId).ToLocatorName();
                // Keeps only ReserveGain paths of the VolumeControl unit in the active slot and on
                // this side, so unrelated trimmer changes cause no refresh.
                var changedTrimmers = e.TrimmerPath.Where(p => TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "VolumeControl" &&
                                                               TrimmerPath.GetPart(p, TrimmerPathKey.Parameter) == "ReserveGain" &&
                                                               TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == currentSlot &&
                                                               TrimmerPath.GetPart(p, TrimmerPathKey.Side) == Side.ToString()).ToArray();

                if (changedTrimmers.Any())
                {
                    // The filtered paths are passed on so that GetTrimmer skips its own path
                    // query.
                    UpdateUi(e.FittingSessionId, changedTrimmers);
                }
            }
        }

        /// <summary>
        /// Not filtered by session. The refresh uses whatever acoustics session is currently
        /// active.
        /// </summary>
        private void OnSessionDataChanged(SessionDataChangedEvent e)
        {
            UpdateUi(FittingSessionId);
            UpdateReserveGainValueInDb();
        }

        /// <summary>
        /// The first active session may now be a different one, or none, so the values are read
        /// again.
        /// </summary>
        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            UpdateUi(FittingSessionId);
            UpdateReserveGainValueInDb();
        }

        /// <summary>
        /// A newly started session may become the first active acoustics session, so the values are
        /// read again.
        /// </summary>
        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            UpdateUi(FittingSessionId);
            UpdateReserveGainValueInDb();
        }
    }
}
