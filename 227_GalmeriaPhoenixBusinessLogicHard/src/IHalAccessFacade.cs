/*
 * Combines twelve manager interfaces and IDisposable into one facade. It adds one setter per
 * manager interface, so the object used for each role can be supplied separately at runtime.
 * Callers work through the single combined interface, while the setters take the object to use for
 * each role.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal interface IHalAccessFacade : ICoreDumpManager, IDeviceUpdateManager, IDeviceSimulationManager,
    IFeedbackPathAnalyzerManager, IFittingManager, IHIConnectionManager,
    IInSituAudiometryManager, IMediumDetectionManager,
    IDisposable, IUtilityManager, IWriteImageManager, IGenericActionManager, IDeviceDataUpdateManager
{
    /// <summary>
    /// The setters pair one-to-one with the twelve inherited manager interfaces; IDisposable has no
    /// setter.
    /// </summary>
    void SetCoreDumpManagerProvider(ICoreDumpManager coreDumpManager);
    void SetDeviceUpdateManagerProvider(IDeviceUpdateManager deviceUpdateManager);
    void SetDeviceSimulationManagerProvider(IDeviceSimulationManager deviceSimulationManager);
    void SetFeedbackPathAnalyzerManagerProvider(IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager);
    void SetFittingManagerProvider(IFittingManager fittingManager);
    void SetHIConnectionManagerProvider(IHIConnectionManager hiConnectionManager);
    void SetInSituAudiometryManagerProvider(IInSituAudiometryManager inSituAudiometryManager);
    void SetMediumDetectionManagerProvider(IMediumDetectionManager mediumDetectionManager);
    void SetUtilityManagerProvider(IUtilityManager utilityManager);
    void SetWriteImageManagerProvider(IWriteImageManager writeImageManager);
    void SetGenericActionManagerProvider(IGenericActionManager genericActionManager);
    void SetDeviceDataUpdateManagerProvider(IDeviceDataUpdateManager deviceDataUpdateManager);
}
