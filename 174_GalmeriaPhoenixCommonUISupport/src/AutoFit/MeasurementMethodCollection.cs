/*
 * Lists every MeasurementMethod enum value as a selectable UI command and marks the one stored in
 * preferences as selected. Running a command stores the chosen method in preferences, then sets it
 * on the auto-fit manager for the current fitting session, then logs a usage event if the value
 * changed. SetMeasurementMethodInBusinessFromPreferences copies the stored preference into the
 * session without touching the list. Items stay empty until RefreshItems is called.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

    using Galmeria.Phoenix.CommonUI.Support.UsageLogging;

    public class MeasurementMethodCollection 
        : HierarchicalUIData
    {
        private readonly IAutoFitManager autoFitManager;

        private readonly IAutoFitPreferenceManager preferenceManager;

        private readonly IFittingSupport fittingSupport;

        private readonly IAutoFitUsageLogging usageLogging;

        public MeasurementMethodCollection(
            IAutoFitManager autoFitManager, 
            IAutoFitPreferenceManager preferenceManager,
            IFittingSupport fittingSupport,
            IAutoFitUsageLogging usageLogging)
        {
            this.autoFitManager = autoFitManager;
            this.preferenceManager = preferenceManager;
            this.fittingSupport = fittingSupport;
            this.usageLogging = usageLogging;
        }                      

        public void RefreshItems()
        {
            // Enum.GetValues returns an array whose runtime type is MeasurementMethod[], so the
            // cast succeeds; items follow the enum's value order.
            var measurementMethods = Enum.GetValues(typeof(MeasurementMethod)) as MeasurementMethod[];            
            var currentMeasurementMethod = this.preferenceManager.GetMeasurementMethod();

            // Stays null if the stored preference matches no enum value, so no item is selected.
            UICommand selectedItem = null;
            var uiCommands = new List<UICommand>();

            foreach (var measurementMethod in measurementMethods)
            {
                // Each lambda captures the foreach variable of its own iteration, so each command
                // sets its own method; canExecute is always true.
                var measurementMethodCommand = new UICommand(
                    execute: () => this.SetMeasurementMethod(measurementMethod),
                    canExecute: () => true)
                {
                    Id = GetMeasurementMethodId(measurementMethod),
                    LabelKey = "String.AutoFit.Setup.MeasurementMethod." + measurementMethod,
                };

                if (measurementMethod == currentMeasurementMethod)
                {
                    selectedItem = measurementMethodCommand;
                }

                uiCommands.Add(measurementMethodCommand);
            }

            this.SelectedItem = selectedItem;
            this.Items.Reset(uiCommands);
        }

        public void SetMeasurementMethodInBusinessFromPreferences()
        {
            var measurementMethod = this.preferenceManager.GetMeasurementMethod();

            this.autoFitManager.SetMeasurementMethod(this.fittingSupport.SessionId, measurementMethod);
        }

        private void SetMeasurementMethod(MeasurementMethod measurementMethod)
        {
            // Read before the preference is overwritten so the logging step can compare old and
            // new values.
            var previousMeasurementMethod = preferenceManager.GetMeasurementMethod();

            this.SetMeasurementMethodInPreferences(measurementMethod);
            this.SetMeasurementMethodInBusiness(measurementMethod);
            this.LogAutoFitSettingChanged(measurementMethod, previousMeasurementMethod);
        }

        private void SetMeasurementMethodInPreferences(MeasurementMethod measurementMethod)
        {
            this.preferenceManager.SetMeasurementMethod(measurementMethod);
        }

        private void SetMeasurementMethodInBusiness(MeasurementMethod measurementMethod)
        {
            this.autoFitManager.SetMeasurementMethod(this.fittingSupport.SessionId, measurementMethod);
        }

        private static string GetMeasurementMethodId(MeasurementMethod measurementMethod)
        {
            // For a value X the id is "Autofit.Setup.MeasurementMethod.X"; this is a separate
            // string from the label key built in RefreshItems.
            return "Autofit.Setup.MeasurementMethod." + measurementMethod;
        }

        private void LogAutoFitSettingChanged(
            MeasurementMethod measurementMethod, 
            MeasurementMethod previousMeasurementMethod)
        {
            // Choosing the current method again still writes preferences and the session, but logs
            // nothing.
            if (measurementMethod != previousMeasurementMethod)
            {
                this.usageLogging.LogAutoFitSettingsChanged(
                    UsageLogging.AutoFitSetting.MeasurementMethod, 
                    measurementMethod.ToString());
            }
        }
    }
}
