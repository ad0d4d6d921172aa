using System;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Container for constants used in front-back clinician facade for notification center.
    /// </summary>
    public static class NotificationCenterMessageConstants
    {
        /// <summary>
        /// User message ID for sound equalizer feature.
        /// </summary>
        public static Guid SoundEqualizerMessageId => SoundEqualizerMessageGuid.Value;

        /// <summary>
        /// User message ID for volume control persistence feature.
        /// </summary>
        public static Guid VolumeControlPersistenceMessageId => VolumeControlPersistenceMessageGuid.Value;

        /// <summary>
        /// User message ID for tap call control feature.
        /// </summary>
        public static Guid TapCallControlMessageId => TapCallControlMessageGuid.Value;

        /// <summary>
        /// User message ID for audible indicators feature.
        /// </summary>
        public static Guid AudibleIndicatorsMessageId => AudibleIndicatorsMessageGuid.Value;

        /// <summary>
        /// User message ID for conversation activity feature consent missing.
        /// </summary>
        public const string ConversationActivityConsentMissingMessageId = "ConversationActivityConsentMissingMessageId";

        /// <summary>
        /// Shared end user setting messages Ids.
        /// </summary>
        public static Guid[] SharedEndUserSettingMessageIds => new[]
        {
            VolumeControlPersistenceMessageId,
            TapCallControlMessageId,
            AudibleIndicatorsMessageId
        };

        /// <summary>
        /// Each GUID is built once, on first use, through Lazy. The values identify messages, so
        /// changing one breaks matching with messages already issued.
        /// </summary>
        private static readonly Lazy<Guid> SoundEqualizerMessageGuid = new Lazy<Guid>(() => new Guid("269878AF-F9F3-479D-B4B4-C09D54F07FF0"));
        private static readonly Lazy<Guid> VolumeControlPersistenceMessageGuid = new Lazy<Guid>(() => new Guid("4EAF2AA5-0F5D-426C-A36D-4B07383BC4A8"));
        private static readonly Lazy<Guid> TapCallControlMessageGuid = new Lazy<Guid>(() => new Guid("273ECB59-674A-4C17-86C8-84815443A383"));
        private static readonly Lazy<Guid> AudibleIndicatorsMessageGuid = new Lazy<Guid>(() => new Guid("3FAB9DD8-6561-4CF6-8611-D12C2613C667"));
    }
}
