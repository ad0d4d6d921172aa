/*
 * View-model base that owns one CrosSourceMixingData and one CrosStreamBalanceData and keeps them
 * in step with the current fitting session. Initialize creates both through their factories, then
 * reads per-side CROS reception, picks a side and reinitializes both objects with it. Finally it
 * loads prescribed values for stream balance. A requery event for the current session repeats that
 * whole pass. A program-manager state change for the current session only re-runs Initialize on
 * the two data objects. The subscribe and unsubscribe overrides call into both data objects, so
 * they rely on SetCrosTrimmers having already run.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.CommonUI.Support.Cros
{
    public class CrosViewModelBase : PhoenixViewModelBase
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ICROSSupport> crosSupport;
        /// <summary>
        /// Both factories are invoked in SetCrosTrimmers, and their results replace
        /// CrosSourceMixing and CrosStreamBalance.
        /// </summary>
        private readonly CrosSourceMixingData.Factory crosSourceMixingDataFactory;
        private readonly CrosStreamBalanceData.Factory crosStreamBalanceDataFactory;

        protected Lazy<IFittingSupport> FittingSupport { get; }

        #region Properties
        public CrosSourceMixingData CrosSourceMixing { get; private set; }
        public CrosStreamBalanceData CrosStreamBalance { get; private set; }
        /// <summary>
        /// Replaced as a whole on each Reinitialize from the per-side CROS reception of the current
        /// session.
        /// </summary>
        public Sideable<bool> IsCrosEnabled { get; private set; }

        #endregion Properties

        protected CrosViewModelBase(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ICROSSupport> crosSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            CrosSourceMixingData.Factory crosSourceMixingDataFactory,
            CrosStreamBalanceData.Factory crosStreamBalanceDataFactory) : base(viewModelSupport)
        {
            this.trimmerManager = trimmerManager;
            this.FittingSupport = fittingSupport;
            this.crosSourceMixingDataFactory = crosSourceMixingDataFactory;
            this.crosStreamBalanceDataFactory = crosStreamBalanceDataFactory;
            this.crosSupport = crosSupport;
        }

        /// <summary>
        /// The trimmer objects must exist before Reinitialize uses them, and base.Initialize runs
        /// last so that anything it triggers finds them created and set up.
        /// </summary>
        public override void Initialize()
        {
            SetCrosTrimmers();
            Reinitialize();
            base.Initialize();
        }

        #region Events

        /// <summary>
        /// SubscribeCrosReceiverTrimmers dereferences both data objects, so this override must not
        /// run before SetCrosTrimmers.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeCrosReceiverTrimmers();
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeCrosReceiverTrimmers();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            base.OnInstrumentSettingsRequerySuggested(e);
            // Events from other fitting sessions are ignored; for the current session the enabled
            // state, side choice and prescription are all redone.
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                Reinitialize();
            }
        }

        protected virtual void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                // Unlike Reinitialize, this neither rereads CROS reception nor refreshes the
                // stream-balance prescription.
                UpdateCrosReceiverTrimmers();
            }
        }

        private void SubscribeCrosReceiverTrimmers()
        {
            CrosSourceMixing.SubscribeToEvents();
            CrosStreamBalance.SubscribeToEvents();
        }

        private void UnsubscribeCrosReceiverTrimmers()
        {
            CrosSourceMixing.UnsubscribeFromEvents();
            CrosStreamBalance.UnsubscribeFromEvents();
        }

        #endregion Events

        #region Helpers

        private void UpdateIsCrosEnabled()
        {
            IsCrosEnabled = new Sideable<bool>()
            {
                Left = crosSupport.Value.GetCROSReception(FittingSupport.Value.SessionId, StrictSide.Left),
                Right = crosSupport.Value.GetCROSReception(FittingSupport.Value.SessionId, StrictSide.Right)
            };
        }

        /// <summary>
        /// Left takes precedence when both sides have CROS reception. With Left and Right both true
        /// the result is Left, with only Right true it is Right, and with neither it is null.
        /// </summary>
        private StrictSide? GetSideToUpdateIfAny()
        {
            if (IsCrosEnabled.Left)
            {
                return StrictSide.Left;
            }

            if (IsCrosEnabled.Right)
            {
                return StrictSide.Right;
            }

            return null;
        }

        private void SetCrosTrimmers()
        {
            CrosSourceMixing = crosSourceMixingDataFactory.Invoke();
            CrosStreamBalance = crosStreamBalanceDataFactory.Invoke();
        }

        private void UpdateCrosReceiverTrimmers()
        {
            CrosSourceMixing.Initialize();
            CrosStreamBalance.Initialize();
        }

        /// <summary>
        /// Requests the prescribed trimmers at the single stream-balance path for the current
        /// session and passes the resulting array to CrosStreamBalance.
        /// </summary>
        private void PrescribeCrosStreamBalanceTrimmer()
        {
            string[] paths = [CrosStreamBalance.Path];
            Trimmer[] prescribed = trimmerManager.Value.GetPrescribedTrimmers(FittingSupport.Value.SessionId,  paths.ToArray());

            CrosStreamBalance.SetPrescribedValue(prescribed);
        }

        /// <summary>
        /// Both data objects receive the same side, which is null when neither side has CROS
        /// reception. Prescription runs after their Reinitialize calls, so Path is read from their
        /// state at that point.
        /// </summary>
        private void ReinitializeCrosReceiverTrimmers(StrictSide? side)
        {
            CrosSourceMixing.Reinitialize(side);
            CrosStreamBalance.Reinitialize(side);
            PrescribeCrosStreamBalanceTrimmer();
        }

        private void Reinitialize()
        {
            // Must come first because GetSideToUpdateIfAny reads IsCrosEnabled.
            UpdateIsCrosEnabled();
            StrictSide? side = GetSideToUpdateIfAny();
            ReinitializeCrosReceiverTrimmers(side);
        }

        #endregion Helpers
    }
}
