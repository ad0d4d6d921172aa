/*
 * Builds an AidedMeasurementCore for a given gain adjustment mode and hands it the action that
 * starts a measurement.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;


namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAidedMesurementCoreFactory
    {
        AidedMeasurementCore Create(GainAdjustmentMode adjustmentMode, Action startMeasurementAction);
    }
}
