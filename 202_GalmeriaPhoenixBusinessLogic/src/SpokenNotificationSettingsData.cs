/*
 * Carries spoken notification settings (language, offset level and an on/off flag) as a
 * serializable generic data object. A constant names the key the settings are stored under in
 * temporary data, and Copy works through a private copy constructor.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    public class SpokenNotificationSettingsData : IGenericDataObject
    {
        public const string TemporaryDataKeySpokenNotificationSettings = "SpokenNotificationSettingsTemporaryDataKey";

        [DataMember]
        public string NotificationLanguage { get; set; }

        [DataMember]
        public string OffsetLevel { get; set; }

        [DataMember]
        public bool IsSpokenEnabled{ get; set; }

        public SpokenNotificationSettingsData()
        {
        }

        public SpokenNotificationSettingsData(string offsetLevel, bool isSpokenEnabled, string notificationLanguage)
        {
            OffsetLevel = offsetLevel;
            IsSpokenEnabled = isSpokenEnabled;
            NotificationLanguage = notificationLanguage;
        }

        private SpokenNotificationSettingsData(SpokenNotificationSettingsData other)
        {
            // A null source leaves the new instance with default members instead of throwing. All
            // members are strings or bools, so copying them field by field gives an independent
            // object.
            if (other == null)
            {
                return;
            }

            OffsetLevel = other.OffsetLevel;
            IsSpokenEnabled = other.IsSpokenEnabled;
            NotificationLanguage = other.NotificationLanguage;
        }

        public IGenericDataObject Copy()
        {
            return new SpokenNotificationSettingsData(this);
        }
    }
}
