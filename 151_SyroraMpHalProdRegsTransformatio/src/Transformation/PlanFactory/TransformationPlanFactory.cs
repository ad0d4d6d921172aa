/*
 * Builds transformation plans for hardware and prod regs packages from a property dictionary, and
 * can keep built plans for reuse. Each public create method either builds a plan directly or asks
 * one of two concurrent caches keyed by the dictionary through GenericModelKeyComparer. The two
 * plan kinds use separate caches, so the same dictionary can hold a plan of each kind. Building a
 * plan fetches the package from the model provider and hands it to a parser.
 */
using System.Collections.Generic;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;
using System;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    internal class TransformationPlanFactory : ITransformationPlanFactory
    {
        private readonly ITransformationModelProvider transformationModelProvider;
        private readonly IFunctionProviderFactory functionProviderFactory;
        private readonly ConcurrentCache<IReadOnlyDictionary<string,object>, ITransformationPlan> prodRegsTransformationPlanCache;
        private readonly ConcurrentCache<IReadOnlyDictionary<string,object>, ITransformationPlan> hwTransformationPlanCache;
        /// <summary>
        /// When false, both cache fields are null, and each create method must check this flag
        /// before touching them.
        /// </summary>
        private readonly bool enableCaching;

        public TransformationPlanFactory( ITransformationModelProvider transformationModelProvider, IFunctionProviderFactory functionProviderFactory )
        {
            // Only the model provider is checked for null; the function provider factory is passed
            // unchecked to every parser built here.
            this.transformationModelProvider = transformationModelProvider ?? throw new ArgumentNullException( "transformationModelProvider", $"TransformationPlanFactory needs a ITransformationModelProvider to look up the TransformationPackage.");
            this.functionProviderFactory = functionProviderFactory;
            this.enableCaching = true;
            // The public constructor always enables caching and builds its caches without a
            // builder delegate, so the builder is passed on each GetValue call instead.
            this.prodRegsTransformationPlanCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, ITransformationPlan>( 5, new GenericModelKeyComparer() );
            this.hwTransformationPlanCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, ITransformationPlan>( 5, new GenericModelKeyComparer() );
        }

        internal TransformationPlanFactory( ITransformationModelProvider transformationModelProvider, bool enableCaching, IFunctionProviderFactory functionProviderFactory )
        {
            this.transformationModelProvider = transformationModelProvider ?? throw new ArgumentNullException( "transformationModelProvider", $"TransformationPlanFactory needs a ITransformationModelProvider to look up the TransformationPackage.");
            this.enableCaching = enableCaching;
            this.functionProviderFactory = functionProviderFactory;
            // With caching off the null-forgiving null is stored; the flag check at the top of
            // both create methods keeps these fields from being used.
            this.prodRegsTransformationPlanCache = enableCaching ? new ConcurrentCache<IReadOnlyDictionary<string, object>, ITransformationPlan>( 10, CreateProdRegsPlan, new GenericModelKeyComparer() ) : null!;
            this.hwTransformationPlanCache = enableCaching ? new ConcurrentCache<IReadOnlyDictionary<string, object>, ITransformationPlan>( 10, CreateHwTransformationPlan, new GenericModelKeyComparer() ) : null!;
        }

        /// <param name="hiidProperties">Logics HIID properties.</param>
        public ITransformationPlan CreateHwTransformationPlan( IReadOnlyDictionary<string, object> hiidProperties )
        {
            if ( !enableCaching  )
            {
                return CreateHwPlan( hiidProperties );
            }
            // The cache gets both the dictionary and CreateHwPlan, so a plan can be built for a
            // key it does not yet hold.
            return hwTransformationPlanCache.GetValue( hiidProperties, CreateHwPlan );
        }

        public ITransformationPlan CreateProdRegsTransformationPlan( IReadOnlyDictionary<string, object> hiidProperties )
        {
            if ( !enableCaching  )
            {
                return CreateProdRegsPlan( hiidProperties );
            }
            return prodRegsTransformationPlanCache.GetValue( hiidProperties, CreateProdRegsPlan );
        }

        private ITransformationPlan CreateHwPlan( IReadOnlyDictionary<string, object> hiidProperties)
        {
            HwTransformationsPackage hw = transformationModelProvider.GetHwTransformationsPackage( hiidProperties );
            // Hardware packages always use the V2 parser, which starts from empty slot and
            // inheritance tables.
            ProdRegsTransformationsParserV2 parser = new ProdRegsTransformationsParserV2( functionProviderFactory );
            return parser.ParseHwTransformationsPackage( hw, hiidProperties );
        }

        private ITransformationPlan CreateProdRegsPlan( IReadOnlyDictionary<string, object> hiidProperties)
        {
            ProdRegsTransformationsPackage prodRegs = transformationModelProvider.GetProdRegsTransformationsPackage( hiidProperties );
            IProdRegsTransformationsParser parser;
            // A missing version falls through to V2. For example, 4.2 is below 5.0 and selects V1,
            // while 5.0 or a missing version selects V2.
            if ( prodRegs.PackageVersion != null && prodRegs.PackageVersion < new Version( 5, 0 ) )
            {
                parser = new ProdRegsTransformationsParserV1( functionProviderFactory );
            } else {
                parser = new ProdRegsTransformationsParserV2( functionProviderFactory );
            }
            return parser.ParseProdRegsTransformationsPackage( prodRegs, hiidProperties );
        }
    }
}
