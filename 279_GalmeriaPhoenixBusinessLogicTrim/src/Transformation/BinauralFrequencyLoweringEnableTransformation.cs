/*
 * Handles an On/Off frequency lowering switch that is kept equal on both sides. When exactly two
 * accessible prod regs exist, the read shows "On" if either side is On, and the write sets both
 * sides to the requested value. Any other count is delegated entirely to a private
 * SingleStringProdRegsTransformation. GetProdRegs validates the pair and orders it by the
 * definition's non-shadow calculated sides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class BinauralFrequencyLoweringEnableTransformation : ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        /// <summary>
        /// This fallback is created here with a null logger instead of being injected, and it
        /// serves every call that does not have exactly two regs.
        /// </summary>
        private readonly ITrimmerTransformation singleStringProdRegsTransformation = new SingleStringProdRegsTransformation(null);

        [ImportingConstructor]
        public BinauralFrequencyLoweringEnableTransformation([Instance(IsOptional = true)]ILogging<BinauralFrequencyLoweringEnableTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name
        {
            get { return "BinauralFrequencyLoweringEnableTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased;}
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            if (arguments.AccessibleProdRegs.Count != 2)
            {
                return this.singleStringProdRegsTransformation.GetTrimmer(arguments);
            }
            
            return this.GetBinauralFrequencyLoweringEnableTrimmer(arguments);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            if (arguments.AccessibleProdRegs.Count != 2)
            {
                return this.singleStringProdRegsTransformation.Execute(arguments);
            }
            
            return this.ExecuteBinauralFrequencyLoweringEnableTransformation(arguments);
        }

        private TrimmerState GetBinauralFrequencyLoweringEnableTrimmer(TrimmerGetArguments arguments)
        {
            try
            {
                // Example: left "On" and right "Off" give "On". Only when neither side is "On"
                // does the trimmer show "Off".
                var enable = GetProdRegs(arguments).Any(i => i.Value == "On") ? "On" : "Off";
                
                return arguments.CreateDefaultStringTrimmer(enable);
            }
            catch (InvalidOperationException exception)
            {
                this.Log().Warn("GetTrimmer throws. Empty trimmer is returned", exception.ToString());
                
                return arguments.CreateEmptyTrimmer();
            }            
        }

        private bool ExecuteBinauralFrequencyLoweringEnableTransformation(TrimmerChangeArguments arguments)
        {
            var items = GetProdRegs(arguments);
            
            // False is returned only when both sides already hold the requested value. When the
            // sides differ, both are written even if one already matched.
            if ((items[0].Value == items[1].Value) && (items[0].Value == arguments.TrimmerChangeAction.Value))
            {
                return false;
            }
            items[0].Value = arguments.TrimmerChangeAction.Value;
            items[1].Value = arguments.TrimmerChangeAction.Value;
            return true;
        }

        private static StringProdRegs[] GetProdRegs(TrimmerTransformationArguments trimmerArgs)
        {
            List<ProdRegsValue> prodRegVals = trimmerArgs.AccessibleProdRegs;
            if (prodRegVals == null)
            {
                throw new ArgumentException("missing trimmer", "trimmerArgs");
            }
            if (prodRegVals.Count != 2)
            {
                throw new ArgumentException("We should have only two prod regs. One for each side!");
            }
            if (prodRegVals[0].Name != prodRegVals[1].Name)
            {
                throw new ArgumentException("Both prod regs should have the same name!");
            }

            List<StringProdRegs> prodRegs = new List<StringProdRegs>();
            // Regs are collected in side order. First throws InvalidOperationException when a side
            // has no reg, and a reg that is not a StringProdRegs becomes an ArgumentException.
            foreach (var side in trimmerArgs.TrimmerDefinition.NonShadowCalculatedSides)
            {
                var prodReg = prodRegVals.First(e => e.Locator.Side == side) as StringProdRegs;
                if (prodReg == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Wrong prod reg type. {0} is expected", typeof(StringProdRegs)), "trimmerArgs");
                }
                prodRegs.Add(prodReg);
            }
            // With a single calculated side, first and last are the same reg, so both writes in
            // Execute land on that one reg.
            return new StringProdRegs[] { prodRegs.First(), prodRegs.Last() };
        }
    }
}
