/*
 * Turns UI milestones into named performance events on IPerformanceEventLogging, each logged only
 * when its sensor is enabled. The milestones include startup, step and tool changes, instrument
 * detection and connection, program edits and the firmware updater launch. Some sensors exist once
 * per dispatcher variant from PerformanceMeasurementConfigurationProvider. Their events are queued
 * with BeginInvoke at that variant's priority, so the logged time shows when the dispatcher
 * reached that priority. View-based milestones attach handlers to the view or its data context and
 * log when a later notification arrives.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(IPerformanceAreasLogging), typeof(IPhoenixModule), IsSingleton = true)]
    public class PerformanceAreasLogging : Module, IPerformanceAreasLogging, ILoggable
    {
        public const string FirmwareUpdaterToolViewId = "FirmwareUpdaterTool";
        private const string StartupSensorName = "BusinessPerformanceAreas:Startup";
        private const string TransitionCommandPrefix = "To_";
        /// <summary>
        /// Set by the first OnStartupViewLoaded, so startup is measured only once per instance.
        /// </summary>
        private bool isStarted;

        private readonly IPerformanceEventLogging performanceEventLogging;
        private readonly Lazy<ILogging<PerformanceAreasLogging>> logger;
        public ILogging Logging => logger?.Value;

        [ImportingConstructor]
        public PerformanceAreasLogging(
            IModuleSupport moduleSupport,
            IPerformanceEventLogging performanceEventLogging, 
            [Instance(IsOptional = true)] Lazy<ILogging<PerformanceAreasLogging>> logger = null) : base(moduleSupport)
        {
            this.performanceEventLogging = performanceEventLogging;
            this.logger = logger;
        }

        public override void Initialize()
        {
        }

        public bool IsChangingStepSensorEnabled()
        {
            // True when the sensor name with any variant's suffix is enabled.
            return IsAnySensorVariantEnabled("BusinessPerformanceAreas:ChangingStep");
        }

        public bool IsChangingToolSensorEnabled()
        {
            return IsAnySensorVariantEnabled("BusinessPerformanceAreas:ChangingTool");
        }

        public bool IsProgramModificationSensorEnabled()
        {
            // Unlike the two checks above, this one tests only the bare name.
            return performanceEventLogging.IsEnabled("BusinessPerformanceAreas:ProgramModification");
        }

        public void OnFirstViewInStepConstructed(IRenderPerformanceMeasurable view)
        {
            if (IsChangingStepSensorEnabled())
            {
                // Declared before it is assigned so the lambda can refer to itself and unsubscribe
                // after logging.
                EventHandler onIsActiveChanged = null;
                onIsActiveChanged = (sender, args) =>
                {
                    // A sender that is not IRenderPerformanceMeasurable gives null, which is not
                    // false, so the event is still logged. Only an explicitly inactive view is
                    // skipped, and it keeps the handler for its next change.
                    if ((sender as IRenderPerformanceMeasurable)?.IsActive == false)
                    {
                        return;
                    }

                    LogEventForDispatcherBasedSensorCategories("BusinessPerformanceAreas:ChangingStep", "FirstViewInStepConstructed");

                    view.IsActiveChanged -= onIsActiveChanged;
                };
                view.IsActiveChanged += onIsActiveChanged;
            }
        }

        public void OnStartupViewLoaded()
        {
            if (isStarted)
            {
                return;
            }

            isStarted = true;

            // Each variant gets its own sensor name and its own queued measurement, so every
            // enabled variant logs separately.
            foreach (var dispatcherVariant in PerformanceMeasurementConfigurationProvider.DispatcherVariants)
            {
                var dispatcherPriority = dispatcherVariant.Key;
                var sensorName = PerformanceMeasurementConfigurationProvider.GetDispatcherCategoryModifiedName(StartupSensorName, dispatcherPriority);
                MeasureStartupTime(sensorName, dispatcherPriority);
            }
        }

        private void MeasureStartupTime(string sensorName, DispatcherPriority dispatcherPriority)
        {
            if (performanceEventLogging.IsEnabled(sensorName) == false)
            {
                return;
            }

            // Process.StartTime and DateTime.Now are both local times, so their difference is the
            // time since the process started.
            var startTime = Process.GetCurrentProcess().StartTime;

            // The measurement ends when the dispatcher runs this action at the given priority. For
            // example, a process started at 10:00:00.000 whose action runs at 10:00:02.500 logs
            // MS:2500 and TICKS:25000000.
            BeginInvoke(() =>
            {
                DateTime endTime = DateTime.Now;
                var elapsedTime = endTime - startTime;

                this.Log().LogPerformanceMessage($"[{sensorName}][Startup][END][MS:{elapsedTime.TotalMilliseconds}][TICKS:{elapsedTime.Ticks}]");

            }, dispatcherPriority);
        }

        public void OnChangingStep(string from, string targetStepId)
        {
            if (IsChangingStepSensorEnabled() == false)
            {
                return;
            }

            // Replace removes every "To_", not only a leading one. For example, "To_Summary"
            // becomes "Summary", and the detail reads "Home->Summary".
            string to = targetStepId.Replace(TransitionCommandPrefix, string.Empty);  

            performanceEventLogging.LogEvent(
                "ChangingStep",
                $"{from}->{to}");
        }

        public void OnChangingTool(string from, string targetToolId)
        {
            if (IsChangingToolSensorEnabled() == false)
            {
                return;
            }

            string to = targetToolId.Replace(TransitionCommandPrefix, string.Empty);

            performanceEventLogging.LogEvent(
                "ChangingTool",
                $"{from}->{to}");
        }

        public void OnSaveAndExit()
        {
            // Logged only under the ChangingStep sensor variants.
            if (IsChangingStepSensorEnabled() == false)
            {
                return;
            }

            performanceEventLogging.LogEvent("SaveAndExit", "SaveAndExit");
        }

        public void OnDetectClicked()
        {
            LogEventIfSensorCategoryEnabled("BusinessPerformanceAreas:DetectConnect", "DetectClicked", "Detect");
        }

        public void OnInstrumentDetected()
        {
            // Logged when either the DetectConnect sensor or the Detection sensor is enabled.
            if (!performanceEventLogging.IsEnabled("BusinessPerformanceAreas:DetectConnect") && 
                !performanceEventLogging.IsEnabled("BusinessPerformanceAreas:Detection"))
            {
                return;
            }

            performanceEventLogging.LogEvent("InstrumentDetected", "Instrument detected");
        }

        public void OnDetectionCompleted()
        {
            if (!performanceEventLogging.IsEnabled("BusinessPerformanceAreas:DetectConnect") && 
                !performanceEventLogging.IsEnabled("BusinessPerformanceAreas:Detection"))
            {
                return;
            }
            performanceEventLogging.LogEvent("DetectionCompleted");
        }

        public void OnContinueConnection()
        {
            LogEventIfSensorCategoryEnabled("BusinessPerformanceAreas:DetectConnect", "ContinueConnection", "Connect");
        }

        public void OnInstrumentConnected()
        {
            // Either the InstrumentsConnectedAfterUpgrade sensor or the DetectConnect sensor
            // enables this event.
            if (!performanceEventLogging.IsEnabled("InstrumentsConnectedAfterUpgrade")
                && !performanceEventLogging.IsEnabled("BusinessPerformanceAreas:DetectConnect"))
            {
                return;
            }
            performanceEventLogging.LogEvent("InstrumentConnected");
        }

        public void OnAddingProgram()
        {
            // nameof gives "OnAddingProgram" as the event name, which keeps the On prefix that the
            // other program events leave out.
            OnProgramAction(nameof(OnAddingProgram), "Adding program");
        }

        public void OnEditingProgram()
        {
            OnProgramAction("EditingProgram", "Editing program");
        }

        public void OnCopyingProgram()
        {
            OnProgramAction("CopyingProgram", "Copying program");
        }

        public void OnChangingProgram()
        {
            OnProgramAction("ChangingProgram", "Changing program");
        }

        public void OnSwappingProgram()
        {
            OnProgramAction("SwappingProgram", "Swapping program");
        }

        public void OnDeletingProgram()
        {
            OnProgramAction("DeletingProgram", "Deleting program");
        }

        public void OnSavingCustomLabels()
        {
            OnProgramAction("SavingCustomLabels", "Saving custom labels");
        }

        public void OnMovingProgram()
        {
            OnProgramAction("MovingProgram", "Move program");
        }

        public void OnProgramSelectorViewConstructed(IRenderPerformanceMeasurable view)
        {
            if (!IsAnySensorVariantEnabled("BusinessPerformanceAreas:Programs"))
            {
                return;
            }

            // Logging waits for the view model. Each time the data context changes to an
            // INotifyPropertyChanged object, a handler is attached that logs whenever that object
            // raises Programs. Other kinds of context are ignored.
            view.DataContextChanged += (sender, args) =>
            {
                if (!((view.DataContext) is INotifyPropertyChanged viewModelBase))
                {
                    return;
                }

                viewModelBase.PropertyChanged += (s, eventArgs) =>
                {
                    if (eventArgs.PropertyName != "Programs")
                    {
                        return;
                    }

                    LogEventForDispatcherBasedSensorCategories(
                        "BusinessPerformanceAreas:Programs",
                        "ProgramSelectorViewConstructed");
                };
            };
        }

        public void OnFittingGraphViewConstructed(IRenderPerformanceMeasurable view)
        {
            if (!IsAnySensorVariantEnabled("BusinessPerformanceAreas:Programs"))
            {
                return;
            }

            view.DataContextChanged += (sender, args) =>
            {
                if (!((view.DataContext) is INotifyPropertyChanged viewModelBase))
                {
                    return;
                }

                // Same pattern as the program selector, but keyed on the Header property.
                viewModelBase.PropertyChanged += (s, eventArgs) =>
                {
                    if (eventArgs.PropertyName != "Header")
                    {
                        return;
                    }

                    LogEventForDispatcherBasedSensorCategories(
                        "BusinessPerformanceAreas:Programs",
                        "FittingGraphViewConstructed");
                };
            };
        }

        public void OnChangingGains()
        {
            // Gain changes and graph updates both use the bare ProgramModification name as their
            // check.
            LogEventIfSensorCategoryEnabled("BusinessPerformanceAreas:ProgramModification", "ChangingGains", "Changing gains");
        }

        public void OnGraphsUpdated()
        {
            LogEventIfSensorCategoryEnabled("BusinessPerformanceAreas:ProgramModification", "GraphsUpdated");
        }

        public void OnCustomLabelsUpdated()
        {
            // Custom label updates check the bare Programs name, not its variants.
            LogEventIfSensorCategoryEnabled("BusinessPerformanceAreas:Programs", "CustomLabelsUpdated");
        }

        public void OnLaunchFirmwareUpdaterToolExecuted()
        {
            // Checks the suffixed variants of this sensor. OnViewConstructed logs the matching
            // dispatcher-based events.
            if (!IsAnySensorVariantEnabled("FirmwareUpdaterToolLaunched"))
            {
                return;
            }

            performanceEventLogging.LogEvent("LaunchFirmwareUpdaterToolExecuted");
        }

        public void OnToolActivated()
        {
            // No check here: LogEventForDispatcherBasedSensorCategories tests each variant itself.
            LogEventForDispatcherBasedSensorCategories("BusinessPerformanceAreas:ChangingTool", "ToolActivated");
        }

        public void OnViewConstructed(string viewId)
        {
            // Only the firmware updater tool view is measured. Any other view id returns at once.
            if (viewId != FirmwareUpdaterToolViewId)
            {
                return;
            }

            LogEventForDispatcherBasedSensorCategories(
                "FirmwareUpdaterToolLaunched",
                "FirmwareViewConstructed");
        }

        public void OnFirmwareUpgradeWindowClosing()
        {
            LogEventIfSensorCategoryEnabled("InstrumentsConnectedAfterUpgrade", "FirmwareUpgradeWindowClosing");
        }

        /// <summary>
        /// Shared check for all program actions: any enabled Programs variant lets the event
        /// through.
        /// </summary>
        private void OnProgramAction(string eventName, string actionDescription)
        {
            if (!IsAnySensorVariantEnabled("BusinessPerformanceAreas:Programs"))
            {
                return;
            }

            performanceEventLogging.LogEvent(eventName, actionDescription);
        }

        /// <summary>
        /// Checks a single sensor. eventDetails defaults to null and is passed to LogEvent
        /// unchanged.
        /// </summary>
        private void LogEventIfSensorCategoryEnabled(
            string sensorName,
            string eventName,
            string eventDetails = null)
        {
            if (!performanceEventLogging.IsEnabled(sensorName))
            {
                return;
            }

            performanceEventLogging.LogEvent(eventName, eventDetails);
        }

        /// <summary>
        /// For each dispatcher variant, checks that variant's modified sensor name. If it is
        /// enabled, queues an event at that priority, with the event name modified the same way so
        /// each variant's events can be told apart. For example, with two variants enabled, one
        /// call queues two events, each run when the dispatcher reaches its priority.
        /// </summary>
        private void LogEventForDispatcherBasedSensorCategories(string baseSensorName, string baseEventName)
        {
            foreach (var dispatcherVariant in PerformanceMeasurementConfigurationProvider.DispatcherVariants)
            {
                // Declared inside the loop, so each queued lambda captures its own priority.
                var dispatcherPriority = dispatcherVariant.Key;
                var sensorName = PerformanceMeasurementConfigurationProvider.GetDispatcherCategoryModifiedName(baseSensorName, dispatcherPriority);
                
                if (!performanceEventLogging.IsEnabled(sensorName))
                {
                    continue;
                }

                BeginInvoke(() => { performanceEventLogging.LogEvent(PerformanceMeasurementConfigurationProvider.GetDispatcherCategoryModifiedName(baseEventName, dispatcherPriority)); }, dispatcherPriority);
            }
        }

        /// <summary>
        /// Builds each name by appending the variant's Value, rather than calling
        /// GetDispatcherCategoryModifiedName. Returns true at the first enabled variant, and false
        /// when none is enabled or there are no variants.
        /// </summary>
        private bool IsAnySensorVariantEnabled(string sensorName)
        {
            foreach (var dispatcherVariant in PerformanceMeasurementConfigurationProvider.DispatcherVariants)
            {
                if (performanceEventLogging.IsEnabled(sensorName + dispatcherVariant.Value))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
