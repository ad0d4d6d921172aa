/*
 * Holds the state of a sound control view in one reactive object. Properties marked reactive
 * notify bound observers when set, and the three volume models start as new instances rather than
 * null.
 */
using System.Collections.Generic;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl
{
    public class SoundControlBindable : ReactiveObject
    {
        /// <summary>
        /// These volume models are not marked reactive, so assigning a new instance raises no
        /// change notification.
        /// </summary>
        public VolumeDataModel Left { get; set; } = new VolumeDataModel();
        public VolumeDataModel Right { get; set; } = new VolumeDataModel();
        public VolumeDataModel Merged { get; set; } = new VolumeDataModel();

        /// <summary>
        /// The Fody weaver turns each auto-property marked this way into one that raises change
        /// notifications when set.
        /// </summary>
        [Reactive]
        public bool IsVolumeSplit { get; set; }

        /// <summary>
        /// Lists start empty, not null; assigning a new list notifies, but adding items to the
        /// existing one does not.
        /// </summary>
        [Reactive]
        public IReadOnlyList<ToolboxItem> ToolboxItems { get; set; } = new List<ToolboxItem>();

        [Reactive]
        public IList<HearingAidProgramUiModel> Programs { get; set; } = new List<HearingAidProgramUiModel>();

        /// <summary>
        /// Starts true, unlike the other flags, which start false.
        /// </summary>
        [Reactive]
        public bool InteractionsEnabled { get; set; } = true;

        /// <summary>
        /// Starts null, and nothing in this class keeps it among Programs.
        /// </summary>
        [Reactive]
        public HearingAidProgramUiModel? SelectedProgram { get; set; }

        [Reactive]
        public bool StreamingPriorityOverlayEnabled { get; set; }

        [Reactive]
        public bool IsProgramDesynchronized { get; set; }

        [Reactive]
        public bool IsStreamingDesynchronized { get; set; }

        [Reactive]
        public VolumeSource VolumeSource { get; set; }

        [Reactive]
        public bool Initialized { get; set; }

        [Reactive]
        public string? StreamingDeviceName { get; set; }

        [Reactive]
        public bool ShouldShowToolbox { get; set; }
    }
}
