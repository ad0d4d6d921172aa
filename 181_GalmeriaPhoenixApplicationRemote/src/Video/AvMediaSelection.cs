/*
 * Stores the preferred camera and microphone, the background-blur switch, and the mute and
 * camera-off states as application preferences. Every getter reads straight from the preference
 * manager and every setter writes straight back, so the class keeps no copy of its own. A value
 * set by one consumer is therefore seen by every other consumer at once.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Video
{
    [Export(typeof(IAvMediaSelection), IsSingleton = true)]
    public class AvMediaSelection : IAvMediaSelection
    {
        /// <summary>
        /// Resolved on first property access rather than at construction, so creating this object
        /// does not create the preference manager.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;

        #region Constructors

        [ImportingConstructor]
        public AvMediaSelection(Lazy<IPreferenceManager> preferenceManager)
        {
            this.preferenceManager = preferenceManager;
        }

        #endregion Constructors

        public string SelectedCameraName
        {
            // Casts the stored object to string; the setter below writes the same key.
            get => (string)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathPreferredCameraName, typeof(string));
            set => preferenceManager.Value.SetPreference(RemoteAssistanceConstants.FullPathPreferredCameraName, value);
        }

        public string SelectedMicrophoneName
        {
            get => (string)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathPreferredMicrophoneName, typeof(string));
            set => preferenceManager.Value.SetPreference(RemoteAssistanceConstants.FullPathPreferredMicrophoneName, value);
        }

        public bool VideoBackgroundBlurEnabled
        {
            // Shares its key with AvMediaProvider.IsVideoBackgroundBlurEnabled, which only reads
            // it.
            get => (bool)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathVideoBackgroundBlurEnabled, typeof(bool));
            set => preferenceManager.Value.SetPreference(RemoteAssistanceConstants.FullPathVideoBackgroundBlurEnabled, value);
        }

        public bool IsMicrophoneMuted
        {
            // The video control view model's audio toggle flips this value, and it is read again
            // whenever a session starts, so a restarted session begins in the last chosen mute
            // state.
            get => (bool)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathIsMicrophoneMuted, typeof(bool));
            set => preferenceManager.Value.SetPreference(RemoteAssistanceConstants.FullPathIsMicrophoneMuted, value);
        }

        public bool IsCameraDisabled
        {
            get => (bool)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathIsCameraDisabled, typeof(bool));
            set => preferenceManager.Value.SetPreference(RemoteAssistanceConstants.FullPathIsCameraDisabled, value);
        }
    }
}
