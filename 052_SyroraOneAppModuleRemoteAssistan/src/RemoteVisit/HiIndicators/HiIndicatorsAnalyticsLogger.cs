/*
 * Turns transitions between left and right hearing-aid status indicator modes into connection and
 * upload analytics events. Each side's stream is observed on the task pool scheduler and paired
 * with its previous value. Each pair goes to AnalyseHiStates with its side. Both subscriptions
 * stay active until Dispose.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators
{
    internal class HiIndicatorsAnalyticsLogger : IHiIndicatorsAnalyticsLogger, IDisposable
    {
        private readonly IRemoteAssistanceEventLogger _eventLogger;
        private readonly IDisposable _leftHiAnalyser;
        private readonly IDisposable _rightHiAnalyser;

        public HiIndicatorsAnalyticsLogger(IHiIndicatorsManager hiIndicatorsManager,
            IRemoteAssistanceEventLogger eventLogger)
        {
            _eventLogger = eventLogger;

            _leftHiAnalyser = hiIndicatorsManager.LeftStatus
                .ObserveOn(RxApp.TaskpoolScheduler)
                .PairWithPrevious()
                .Do(pair =>
                {
                    AnalyseHiStates(pair.Item1, pair.Item2, Side.Left);
                })
                .Subscribe();

            _rightHiAnalyser = hiIndicatorsManager.RightStatus
                .ObserveOn(RxApp.TaskpoolScheduler)
                .PairWithPrevious()
                .Do(pair =>
                {
                    AnalyseHiStates(pair.Item1, pair.Item2, Side.Right);
                })
                .Subscribe();
        }

        /// <summary>
        /// Ends both subscriptions, so no further transitions are logged for either side.
        /// </summary>
        public void Dispose()
        {
            _leftHiAnalyser.Dispose();
            _rightHiAnalyser.Dispose();
        }

        private void AnalyseHiStates(HIStatusIndicatorMode? previous, HIStatusIndicatorMode current, Side side)
        {
            // With no earlier mode there is no transition to classify, so nothing is logged.
            if (previous == null)
            {
                return;
            }

            // WarningBlinking then Success logs Connected, and WarningBlinking then Disabled logs
            // Failed. Any other pair, such as WarningBlinking then Error, gives null and no
            // connection event.
            HiConnectionStatus? connectingState = previous switch
            {
                HIStatusIndicatorMode.WarningBlinking when current == HIStatusIndicatorMode.Success=>
                    HiConnectionStatus.Connected,
                HIStatusIndicatorMode.WarningBlinking when current == HIStatusIndicatorMode.Disabled=>
                    HiConnectionStatus.Failed,
                _ => null
            };

            // Judged separately from the connection result. SuccessBlinking then Success is
            // Uploaded, and SuccessBlinking then Disabled or Error is Failed. The two switches
            // need different previous modes, so one pair logs at most one event.
            HiUploadStatus? uploadResult = (previous, current) switch
            {
                (HIStatusIndicatorMode.SuccessBlinking, HIStatusIndicatorMode.Success) => HiUploadStatus.Uploaded,
                (HIStatusIndicatorMode.SuccessBlinking, HIStatusIndicatorMode.Disabled) or
                    (HIStatusIndicatorMode.SuccessBlinking, HIStatusIndicatorMode.Error) => HiUploadStatus.Failed,
                _ => null
            };

            if (connectingState != null)
            {
                _eventLogger.LogRemoteVisitHiConnectionStatusEvent(connectingState.Value, side);
            }

            if (uploadResult != null)
            {
                _eventLogger.LogRemoteVisitHiUploadStatusEvent(uploadResult.Value, side);
            }
        }
    }
}
