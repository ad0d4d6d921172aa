/*
 * Turns transformations packages into plans: one method takes a ProdRegsTransformationsPackage and
 * the other a HwTransformationsPackage, both also taking hiidProperties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    internal interface IProdRegsTransformationsParser
    {
        /// <summary>
        /// The result is an ITransformationPlan, whose Transform method later runs the plan against
        /// an input provider.
        /// </summary>
        ITransformationPlan ParseProdRegsTransformationsPackage(ProdRegsTransformationsPackage prodRegsTransformations, IReadOnlyDictionary<string, object> hiidProperties);
        ITransformationPlan ParseHwTransformationsPackage(HwTransformationsPackage hwTransformations, IReadOnlyDictionary<string, object> hiidProperties);
    }
}
