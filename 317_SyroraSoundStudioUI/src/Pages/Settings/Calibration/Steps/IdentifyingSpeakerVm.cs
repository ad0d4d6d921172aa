using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>
    /// A channel in SpeakerIdentifyStepVm: it plays the calibration sound on its channel, and the
    /// user marks whether a speaker is heard from it.
    /// </summary>
    [Component]
    public class IdentifyingSpeakerVm : SpeakerVm
    {
        private bool isIdentified;

        public IdentifyingSpeakerVm(IPlayerRemoteControl player, IUnifiedDataRepository unifiedDataRepository, int channelNumber, int displayNumber)
            : base(player, unifiedDataRepository, channelNumber, displayNumber)
        {
        }

        public bool IsIdentified
        {
            get => isIdentified;
            set => this.RaiseAndSetIfChanged(ref isIdentified, value);
        }

        public delegate IdentifyingSpeakerVm Factory(int channelNumber, int displayNumber);
    }
}
