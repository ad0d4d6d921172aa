using System;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.InstrumentImage;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReportInstrumentImages
{
    /// <summary>
    /// UserInstructionReportInstrumentImagesViewModel class used to retrieve and construct the discussed instrument images with hotspots
    /// </summary>
    [Export(typeof(UserInstructionReportInstrumentImagesViewModel), IsSingleton = false)]
    public class UserInstructionReportInstrumentImagesViewModel : PhoenixViewModelBase
    {
        #region Dependencies

        private readonly Lazy<IInstrumentImageManager> imageManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Passed to GetFirstActiveSession, so the session used for the selection snapshot and for
        /// acoustic options comes from the first active temporary session owned by Acoustics.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = new[]
                                                                                 {
                                                                                     TemporarySessionOwner.CommonOwners.Acoustics
                                                                                 };

        #endregion

        #region ImportingConstructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInstructionReportInstrumentImagesViewModel"/> class.
        /// </summary>
        /// <param name="imageManager">Instrument image to display toggle instrument view.</param>
        /// <param name="instrumentSelectionManager">Instrument selection manager used to redirect remote control keypresses to the active instrument.</param>
        /// <param name="acousticsManager">Acoustics manager</param>
        /// <param name="temporarySessionManager">Temporary session manager</param>
        /// <param name="viewModelSupport">Generic view model support</param>
        /// <param name="selectionSupport">Support class to ease the handling of Genie side based selections based on the actual fitting process.</param>
        [ImportingConstructor]
        public UserInstructionReportInstrumentImagesViewModel(
            Lazy<IInstrumentImageManager> imageManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport)
            : base(viewModelSupport)
        {
            this.imageManager = imageManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.acousticsManager = acousticsManager;
            this.temporarySessionManager = temporarySessionManager;
            this.selectionSupport = selectionSupport;
        }

        #endregion

        #region Data

        /// <summary>
        /// Gets or sets the hotspots.
        /// </summary>
        public ImageHotspots Hotspots
        {
            get
            {
                return this.GetBackingValue<ImageHotspots>("Hotspots");
            }

            set
            {
                this.SetBackingValue(value, "Hotspots");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the push button is on top.
        /// </summary>
        public bool PushButtonIsOnTop
        {
            get
            {
                return this.GetBackingValue<bool>("PushButtonIsOnTop");
            }

            set
            {
                this.SetBackingValue(value, "PushButtonIsOnTop");
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize view model
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Hotspots are built once, when the view model initializes. The LanguageChangeAware
            // attribute on UpdateHotspots is what lets them be rebuilt later.
            this.UpdateHotspots();
        }

        #endregion

        #region UpdateHotspots

        /// <summary>
        /// Update hotspot with left and right side.
        /// </summary>
        [LanguageChangeAware]
        private void UpdateHotspots()
        {
            ImageHotspots newHotspots = new ImageHotspots();

            // Both sides write into one shared ImageHotspots. A side with no instrument returns
            // early and leaves its slots as the new object created them.
            this.GetImageHotspots(StrictSide.Left, ref newHotspots);
            this.GetImageHotspots(StrictSide.Right, ref newHotspots);
            this.Hotspots = newHotspots;

            // when the pushbutton is at the same XY spot as e.g. the volumecontrol, the pushbutton is apparently "overlapped" by the volumecontrol...
            // so we need to detect this here and pass it onto the view to change the Zindex accordingly.
            this.PushButtonIsOnTop = IsPreferredButtonOnTop(this.Hotspots.PushButton, this.Hotspots.VolumeControl);
        }

        /// <summary>
        /// Gets the image hotspots.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="newHotspots">The full hotspots (can contain both sides).</param>
        private void GetImageHotspots(StrictSide side, ref ImageHotspots newHotspots)
        {
            // Checked before any session lookup, so a side with no instrument never asks the
            // session or selection managers anything.
            if (!this.selectionSupport.Value.HasInstrument(side))
            {
                return; // no selected instrument on this side
            }

            string sessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);
            Sideable<InstrumentKey> selection = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);

            // A null snapshot returns without touching either side's slots. Those slots keep
            // whatever the fresh ImageHotspots holds.
            if (selection == null)
            {
                return; // no selected instrument on both side
            }

            InstrumentKey key = selection.Value(side);

            // A null key for this side clears all three of its hotspots instead of leaving them
            // unset.
            if (key == null)
            {
                CopyHotspots(ref newHotspots, null, side);
            }
            else
            {
                // Asks for every tagged acoustic option for this side so the image manager can fit
                // the hotspots to the fitted acoustics.
                AcousticOption[] options = this.acousticsManager.Value.GetTaggedAcousticOptions(sessionId, side, AcousticOptionTag.All);

                ImageHotspots sideHotspots = this.imageManager.Value.GetInstrumentImageHotspots(key, side, options);

                CopyHotspots(ref newHotspots, sideHotspots, side);
            }
        }

        /// <summary>
        /// Copies the hotspots.
        /// </summary>
        /// <param name="newHotspots">The new hotspots.</param>
        /// <param name="sideHotspots">The side hotspots.</param>
        /// <param name="side">The side.</param>
        private static void CopyHotspots(ref ImageHotspots newHotspots, ImageHotspots sideHotspots, StrictSide side)
        {
            // Only the given side is written. The other side's entries in newHotspots are kept,
            // which is what lets the left and right passes build one combined object.
            if (sideHotspots == null)
            {
                // Take a guess that the side is not available for the chosen device
                // dispose any old hotspots to hide them
                newHotspots.PushButton[side] = null;
                newHotspots.VolumeControl[side] = null;
                newHotspots.SingleButton[side] = null;
                return;
            }

            // Only the entries for this side are read from sideHotspots, even if it also holds
            // data for the other side.
            newHotspots.PushButton[side] = sideHotspots.PushButton[side];
            newHotspots.VolumeControl[side] = sideHotspots.VolumeControl[side];
            newHotspots.SingleButton[side] = sideHotspots.SingleButton[side];
        }

        /// <summary>
        /// Gets a value indicating whether the pushbutton (either preferred or alternate) is on top.
        /// </summary>
        /// <param name="preferred">The hotspot with the preferred (normal) placing.</param>
        /// <param name="alternate">The hotspot with the alternate (third party) placing.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1:preferred", Justification = "Parameter validation optimized for Release")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1:alternate", Justification = "Parameter validation optimized for Release")]
        public static bool IsPreferredButtonOnTop(ObservableSideable<Hotspot> preferred, ObservableSideable<Hotspot> alternate)
        {
            // Checks run in order: a null alternate returns true before preferred is looked at, so
            // two nulls also give true.
            if (alternate == null)
            {
                // only the pushbutton is shown. putting it on zindex 0 will make sure that it's visible
                return true;
            }

            if (preferred == null)
            {
                // only the alternate pushbutton is shown. putting it on zindex 1 will make sure that it's visible
                return false;
            }

            // True if on either ear the preferred button lies above the alternate. One ear is
            // enough to raise the push button's Z-order.
            return SecondIsAboveFirst(alternate.Left, preferred.Left) || SecondIsAboveFirst(alternate.Right, preferred.Right);
        }

        /// <summary>
        /// Determines whether the second hotspot is above the first.
        /// </summary>
        /// <param name="hotspot0">The first hotspot.</param>
        /// <param name="hotspot1">The second hotspot.</param>
        /// <returns>
        /// true if the second hotspot is above the first, otherwise false.
        /// </returns>
        public static bool SecondIsAboveFirst(Hotspot hotspot0, Hotspot hotspot1)
        {
            // A missing or empty second hotspot is never "above", even when the first is also
            // missing.
            if (hotspot1 == null || hotspot1.IsEmpty)
            {
                return false;
            }

            if (hotspot0 == null || hotspot0.IsEmpty)
            {
                return true;
            }

            // smaller Y means higher on the screen in Genie :-/
            return hotspot1.Y < hotspot0.Y;
        }

        #endregion
    }
}
