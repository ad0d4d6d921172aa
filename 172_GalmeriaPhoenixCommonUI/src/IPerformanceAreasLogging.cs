/*
 * Hooks for logging performance across user flows. Three queries say whether the step-change,
 * tool-change and program-modification sensors are enabled. The other methods mark events such as
 * step and tool changes, detection and connection, program edits, gain and graph updates, and view
 * construction.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IPerformanceAreasLogging
    {
        bool IsChangingStepSensorEnabled();
        bool IsChangingToolSensorEnabled();
        bool IsProgramModificationSensorEnabled();
        /// <summary>
        /// Receives the first constructed view of a step as an IRenderPerformanceMeasurable, so its
        /// activity and data context can be observed.
        /// </summary>
        void OnFirstViewInStepConstructed(IRenderPerformanceMeasurable view);
        void OnStartupViewLoaded();
        /// <summary>
        /// Takes the step being left and the target step id.
        /// </summary>
        void OnChangingStep(string from, string targetStepId);
        void OnChangingTool(string from, string targetToolId);
        void OnSaveAndExit();
        void OnDetectClicked();
        void OnInstrumentDetected();
        void OnDetectionCompleted();
        void OnContinueConnection();
        void OnInstrumentConnected();
        void OnAddingProgram();
        void OnEditingProgram();
        void OnDeletingProgram();
        void OnSavingCustomLabels();
        void OnCopyingProgram();
        void OnSwappingProgram();
        void OnMovingProgram();
        void OnProgramSelectorViewConstructed(IRenderPerformanceMeasurable view);
        void OnChangingProgram();
        void OnFittingGraphViewConstructed(IRenderPerformanceMeasurable view);
        void OnChangingGains();
        void OnGraphsUpdated();
        void OnCustomLabelsUpdated();
        void OnLaunchFirmwareUpdaterToolExecuted();
        void OnToolActivated();
        void OnViewConstructed(string viewId);
        void OnFirmwareUpgradeWindowClosing();
    }
}
