using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager {

    /// <summary>
    /// base interface to provide spoken notifications over different ways (IPC services, tcf services)
    /// </summary>
    /// <typeparam name="T1">type of session ids</typeparam>
    /// <typeparam name="TRet">wrapper type of return value for async functions</typeparam>
    [ServiceContract]
    public interface ISpokenNotificationManagerBase<T1, TRet> {
        [OperationContract]
        [SkipQueue]
        IEnumerable<string> GetSupportedLanguages();

        [OperationContract]
        [SkipQueue]
        string GetSelectedLanguage(string sessionId, StrictSide side);

        /// <summary>
        /// Declared both one-way and AsyncPattern; the result reaches the caller only through the
        /// TRet wrapper.
        /// </summary>
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        TRet SetLanguage(T1 sessionId, StrictSide side, string selectedLanguage);

        // offset level(volume) of spoken notification -----------------------------------
        [OperationContract]
        [SkipQueue]
        IEnumerable<string> GetSupportedOffsetLevels(StrictSide side);

        [OperationContract]
        [SkipQueue]
        string GetSelectedOffsetLevel(string sessionId, StrictSide side);

        /// <summary>
        /// With side coupling on, the offset level may apply to both sides.
        /// </summary>
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        TRet SetOffsetLevel(T1 sessionId, StrictSide side, string offsetLevel, bool isSideCouplingOn);
        // end offset level ---------------------------------------------------------------

        [OperationContract]
        [SkipQueue]
        bool IsSpokenNotificationUtlAvailable(string sessionId, StrictSide side);

        /// <summary>
        /// Overload narrows the availability check to a single indicator; WCF needs distinct
        /// operation names for overloads to be hosted.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        bool IsSpokenNotificationUtlAvailable(string sessionId, StrictSide side, string indicatorId);

        [OperationContract]
        [SkipQueue]
        bool IsSpokenNotificationAvailable(string sessionId, StrictSide side);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        TRet SetupSpokenNotificationsData(T1 sessionId, StrictSide side);

        [OperationContract]
        [SkipQueue]
        NotificationType GetNotificationType(string sessionId, StrictSide side);

        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        TRet SetNotificationType(T1 sessionId, StrictSide side, NotificationType notificationType, bool isSideCouplingOn);

        [OperationContract(IsOneWay = true, AsyncPattern =true)]
        TRet StartSpokenDemo(T1 sessionId, StrictSide side, string notificationName, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Invalid is the default value (0), so an unset field deserializes as Invalid.
    /// </summary>
    public enum NotificationType {
        Invalid,
        Voice,
        Tonal,
        Visual,
        Spoken = Voice,
        Beep = Tonal,
        None = Invalid,
        // 174's indicator demos: the notification kinds by their trimmers (IndicatorSection puts the tonal trimmer under Acoustic); Vibration, Sound own values
        SpokenNotification = Voice, TonalNotification = Tonal, VisualNotification = Visual, Undefined = Invalid, Acoustic = Tonal, Vibration = 4, Sound = 5,
        // 179 AudioClipRingtones demos its ringtone beeps (MobileBeep, LandlineBeep, VoIPBeep) under Confirm; 179 VisualIndicators
        // demos the blinking patterns through the indicator demonstration manager under IndicatorDemonstration (own value)
        Confirm = Tonal, IndicatorDemonstration = 6,
    }
}
