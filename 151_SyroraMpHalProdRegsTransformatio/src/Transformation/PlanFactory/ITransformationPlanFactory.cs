/*
 * Builds transformation plans from hiidProperties alone, one method for ProdRegs transformations
 * and one for Hw transformations.
 */
using System.Collections.Generic;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;
using Microsoft.Extensions.DependencyInjection;


namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    internal interface ITransformationPlanFactory
    {
        /// <summary>
        /// Both methods return an ITransformationPlan, so callers run either plan the same way
        /// through Transform with an input provider.
        /// </summary>
        ITransformationPlan CreateProdRegsTransformationPlan(IReadOnlyDictionary<string, object> hiidProperties);
        ITransformationPlan CreateHwTransformationPlan(IReadOnlyDictionary<string, object> hiidProperties);
    }
}
