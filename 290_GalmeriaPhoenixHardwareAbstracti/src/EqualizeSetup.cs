/*
 * Drives the mute and unmute steps around an equalization for one session. It reports start and
 * finish through the device callback and blocks until every active side confirms. ActiveSide must
 * be set before MuteAction or UnmuteAction is called.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System.Threading;
    using Gallavia.Speechmap;

    public class EqualizeSetup
    {
        private readonly IDeviceCallback callback;
        private readonly string clfsSessionId;

        public bool EqualizeInProgress { get; private set; }

        public StrictSide[] ActiveSide { get; set; }

        public EqualizeSetup(string clfsSessionId, IDeviceCallback callback)
        {
            this.callback = callback;
            this.clfsSessionId = clfsSessionId;
        }

        public void MuteAction(IEqualizer equalizer)
        {
            EqualizeInProgress = true;
            this.callback.EqualizeStarted(this.clfsSessionId);

            // The countdown starts at one per active side, and each MuteInstrument completion
            // signals once. With two sides, Wait returns after both callbacks have fired; with no
            // sides it returns at once.
            var countdownEvent = new CountdownEvent(this.ActiveSide.Length);

            foreach (var side in this.ActiveSide)
            {
                this.callback.MuteInstrument(this.clfsSessionId, side, () => countdownEvent.Signal());
            }

            countdownEvent.Wait();
        }

        public void UnmuteAction(IEqualizer equalizer)
        {
            // The flag is cleared and the finish reported before the instruments are unmuted, so
            // listeners see the equalization as finished while unmuting is still pending.
            EqualizeInProgress = false;
            this.callback.EqualizeFinished(this.clfsSessionId);

            var countdownEvent = new CountdownEvent(this.ActiveSide.Length);

            foreach (var side in this.ActiveSide)
            {
                this.callback.UnmuteInstrument(this.clfsSessionId, side, () => countdownEvent.Signal());
            }

            countdownEvent.Wait();
        }

        public void BinauralEqualisationChanged(bool binauralSoundFieldAssistRequire)
        {
            // Exactly one of the two callbacks is raised, chosen by the flag.
            if (binauralSoundFieldAssistRequire)
            {
                this.callback.BinauralSoundFieldAssistRequired(this.clfsSessionId);
                return;
            }

            this.callback.BinauralSoundFieldAssistPerformed(this.clfsSessionId);
        }
    }
}
