/*
 * Returns the function executor provider for a named function format.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Microsoft.Extensions.DependencyInjection;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Syrora.MpHal.HearingInstrumentCore;


namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    public interface IFunctionProviderFactory
    {
        /// <summary>
        /// The function format string is the only selector passed in, so each format a caller uses
        /// needs a provider that this factory can return.
        /// </summary>
        IFunctionExecutorProvider GetFunctionProvider(string functionFormat);
    }
}
