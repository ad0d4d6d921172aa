/*
 * Computes volume control limit prod regs at three levels: HCP defaults by step type, per-side
 * local limits, and per-program global limits. SetRelatedProdRegs drives the pipeline. It merges
 * read-only prod regs into the accessible list and groups them by program. For each program it
 * fits every selected side with gain limits from the gain legalizer and updates the local min and
 * max through the calculator. After all sides are done, it sets the program's global limits to the
 * extreme local values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
// using Galmeria.Phoenix.Core.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
   internal static class VolumeControlLimitHelper
   {
      /// <summary>
      /// Overwrites every HCP min and max prod reg with the step type's defaults. For example,
      /// "SmallLinear" gives -5 and 5, and any other type gives -8 and 4.
      /// </summary>
      public static void SetHcpDefaultVolumeRange(TrimmerTransformationArguments arguments)
      {
         var minValueHcpProdRegs = arguments.GetProdRegs<DoubleProdRegs>(Names.MinValueHcpProdRegName);
         var maxValueHcpProdRegs = arguments.GetProdRegs<DoubleProdRegs>(Names.MaxValueHcpProdRegName);
         var stepType = ProdRegsUtil.GetUniqueValue(arguments.GetProdRegs<StringProdRegs>(Names.StepTypeProdRegName));
         var minValueHcpDefaultInSteps = GetHcpDefaultMinLimit(stepType);
         var maxValueHcpDefaultInSteps = GetHcpDefaultMaxLimit(stepType);
         minValueHcpProdRegs.ForEach(p => p.Value = minValueHcpDefaultInSteps);
         maxValueHcpProdRegs.ForEach(p => p.Value = maxValueHcpDefaultInSteps);
      }

      public static double GetHcpLowestPossibleLimit(string stepType)
      {
         // Matching is an exact, case-sensitive string comparison. Any other value, including
         // null, takes the second branch.
         return stepType == Names.SmallLinearStepType ? -10 : -8;
      }

      public static double GetHcpHighestPossibleLimit(string stepType)
      {
         return stepType == Names.SmallLinearStepType ? 10 : 4;
      }

      public static double GetHcpDefaultMinLimit(string stepType)
      {
         // For non-"SmallLinear" types the defaults equal the lowest and highest possible limits
         // (-8 and 4).
         return stepType == Names.SmallLinearStepType ? -5 : -8;
      }

      public static double GetHcpDefaultMaxLimit(string stepType)
      {
         return stepType == Names.SmallLinearStepType ? 5 : 4;
      }

      public static double[] GetHCPLimits(List<ProdRegsValue> prodRegs, bool isLimitAdjustable)
      {
         // Index 0 is the min and index 1 the max. When not adjustable, the result is
         // {double.MaxValue, double.MinValue} in that order.
         return isLimitAdjustable ? GetHCPLimits(prodRegs, null /* no side */) : new[] { double.MaxValue, double.MinValue };
      }

      public static double[] GetHCPLimits(TrimmerTransformationArguments arguments, StrictSide? side = null)
      {
         return GetHCPLimits(arguments.AccessibleProdRegs, side);
      }

      static double[] GetHCPLimits(IReadOnlyCollection<ProdRegsValue> prodRegs, StrictSide? side = null)
      {
         var stepType = ProdRegsUtil.GetUniqueValue(ProdRegsUtil.GetProdRegs<StringProdRegs>(prodRegs, Names.StepTypeProdRegName, side: side));
         // Falls back to the step type's default when the lookup yields null. For example, a
         // missing min prod reg with step type "SmallLinear" gives -5.
         var volumeControlMinLimitHCP = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, Names.MinValueHcpProdRegName, side: side)?.Value ?? GetHcpDefaultMinLimit(stepType);
         var volumeControlMaxLimitHCP = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, Names.MaxValueHcpProdRegName, side: side)?.Value ?? GetHcpDefaultMaxLimit(stepType);
         return new[] { volumeControlMinLimitHCP, volumeControlMaxLimitHCP };
      }

      public static bool UpdateVCMinMaxLocalLimit(
         IVolumeControlLimitCalculator volumeControlLimitCalculator,
         TrimmerTransformationArguments localArguments,
         MatrixDoubleProdRegs gainProdReg,
         LegalizerGainLimits volumeControlGainLimits)
      {
         // Without gain limits nothing is written, and the method reports no change.
         if (volumeControlGainLimits == null) { return false; }

         var reserveGainProdReg = ProdRegsUtil.GetProdReg<StringProdRegs>(localArguments.AccessibleProdRegs, "ReserveGain");
         // Each named prod reg is read without a null check, so all of them must exist for this
         // side and program.
         var wideDynamicProdReg = ProdRegsUtil.GetProdReg<StringProdRegs>(localArguments.AccessibleProdRegs, "Type");
         var volumeControlMinLimitLocal = ProdRegsUtil.GetProdReg<DoubleProdRegs>(localArguments.AccessibleProdRegs, "VolumeControlMinLimitLocal");
         var volumeControlMaxLimitLocal = ProdRegsUtil.GetProdReg<DoubleProdRegs>(localArguments.AccessibleProdRegs, "VolumeControlMaxLimitLocal");
         var volumeControlLimitsHcp = GetHCPLimits(localArguments);

         var reserveGainArguments = new VolumeControlLimitReserveGainArguments
         {
            ReserveGainType = wideDynamicProdReg.Value,
            ReserveGain = reserveGainProdReg.Value,
         };

         var volumeControlLimitsArguments = new VolumeControlLimitsArguments
         {
            HiKey = localArguments.TrimmerDefinition.HiKey,
            SoftGain = gainProdReg.Value[0],
            MaxGainLimit = volumeControlGainLimits.MaximumGain,
            LinearVentCompensation = ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(localArguments.AccessibleProdRegs, "AppliedLinear").Value[0],
            NonLinearVentCompensation = ProdRegsUtil.GetProdReg<MatrixDoubleProdRegs>(localArguments.AccessibleProdRegs, "AppliedNonLinear").Value[0],
         };

         var oldMinLimit = volumeControlMinLimitLocal.Value;
         var oldMaxLimit = volumeControlMaxLimitLocal.Value;
         // The min limit depends on reserve gain and the HCP min. The max limit also needs the
         // gain and vent compensation arguments.
         volumeControlMinLimitLocal.Value = volumeControlLimitCalculator.GetVolumeControlMinLimitLocal(reserveGainArguments, localArguments.TrimmerDefinition.HiKey, volumeControlLimitsHcp[0]);
         volumeControlMaxLimitLocal.Value = volumeControlLimitCalculator.GetVolumeControlMaxLimitLocal(volumeControlLimitsArguments, reserveGainArguments, localArguments.TrimmerDefinition.HiKey, volumeControlLimitsHcp[1]);
         // Changes of 1e-6 or less count as unchanged. For example, 3.0 becoming 3.0000005 returns
         // false.
         return Math.Abs(oldMinLimit - volumeControlMinLimitLocal.Value) > 0.000001 ||
                Math.Abs(oldMaxLimit - volumeControlMaxLimitLocal.Value) > 0.000001;
      }

      public static void SetRelatedProdRegs(TrimmerTransformationArguments arguments, IVolumeControlLimitCalculator calculator, IGainLegalizer gainLegalizer)
      {
         // The accessible list is changed in place, so the read-only prod regs stay in it after
         // this call.
         arguments.AccessibleProdRegs.AddRange(arguments.ReadOnlyProdRegs);
         var groupedForPrograms = arguments.AccessibleProdRegs.GroupBy(p => p.Locator.ProgramId).Where(g => g.Key.HasValue);
         foreach (var programId in groupedForPrograms)
         {
            foreach (var strictSide in arguments.InstrumentSelectionData.StrictSides())
            {
               var prodRegs = arguments.AccessibleProdRegs.Where(p => p.Locator.Side == strictSide && (!p.Locator.ProgramId.HasValue || p.Locator.ProgramId == programId.Key)).ToList();
               var localArguments = new TrimmerGetArguments(arguments, prodRegs)
               {
                  TrimmerDefinition =
                  {
                     Side = strictSide,
                  }
               };
               // Set after the initializer so each local definition points at the current program.
               localArguments.TrimmerDefinition.ProgramSlot = programId.Key.Value.ToStandardProgramSlot();
               // Yields null when there is no "Map" prod reg. SingleOrDefault throws if there are
               // several for one side and program.
               var gainProdRegs = localArguments.AccessibleProdRegs.SingleOrDefault(p => p.Name == "Map") as MatrixDoubleProdRegs;

               UpdateLocalVCLimitsProdRegs(localArguments, calculator, gainLegalizer, gainProdRegs);
            }

            // Runs after every side of the program, so the aggregation sees the updated local
            // limits.
            UpdateGlobalVCLimitsProdRegs(arguments.AccessibleProdRegs, programId.Key.Value);
         }
      }

      static void UpdateLocalVCLimitsProdRegs(
         TrimmerTransformationArguments localArguments,
         IVolumeControlLimitCalculator calculator,
         IGainLegalizer gainLegalizer,
         MatrixDoubleProdRegs gainProdRegs)
      {
         // The feedback limit serves as the maximum gain limit for volume control purposes.
         var limitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(localArguments, useFeedbackLimitAsMaxLimit: true);

         var gainLimits = gainLegalizer.GetGainLimits(limitsArguments);

         UpdateVCMinMaxLocalLimit(calculator, localArguments, gainProdRegs, gainLimits);
      }

      static void UpdateGlobalVCLimitsProdRegs(IEnumerable<ProdRegsValue> allProdRegs, ProgramId programId)
      {
         var allProdRegsArray = allProdRegs.ToArray();
         // For example, left and right local mins of -6 and -4 give a global min of -6. Local
         // maxes of 3 and 5 give a global max of 5. Min and Max throw if the program has no such
         // prod regs.
         var volumeControlMinLimitLocalMinimum = allProdRegsArray.GetProdRegs<DoubleProdRegs>("VolumeControlMinLimitLocal", program: programId).Min(p => p.Value);
         var volumeControlMaxLimitLocalMaximum = allProdRegsArray.GetProdRegs<DoubleProdRegs>("VolumeControlMaxLimitLocal", program: programId).Max(p => p.Value);
         allProdRegsArray.GetProdRegs<DoubleProdRegs>("VolumeControlMinLimitGlobal", program: programId).ForEach(p => p.Value = volumeControlMinLimitLocalMinimum);
         allProdRegsArray.GetProdRegs<DoubleProdRegs>("VolumeControlMaxLimitGlobal", program: programId).ForEach(p => p.Value = volumeControlMaxLimitLocalMaximum);
      }

      public static double GetStepSize(string stepSize)
      {
         return VolumeControlLimitCalculator.GetStepSize(stepSize);
      }

      #region Nested type: Names

      /// <summary>
      /// "Type" names the step type prod reg. UpdateVCMinMaxLocalLimit reads the same name as the
      /// reserve gain type.
      /// </summary>
      public static class Names
      {
         public const string MaxValueHcpProdRegName = "VolumeControlMaxLimitHCP";
         public const string MinValueHcpProdRegName = "VolumeControlMinLimitHCP";
         public const string MinValueLocalProdRegName = "VolumeControlMinLimitLocal";
         public const string MaxValueLocalProdRegName = "VolumeControlMaxLimitLocal";
         public const string MinValueGlobalProdRegName = "VolumeControlMinLimitGlobal";
         public const string MaxValueGlobalProdRegName = "VolumeControlMaxLimitGlobal";
         public const string VolumeControlGlobalUnit = "VolumeControlGlobal";
         public const string StepTypeProdRegName = "Type";
         public const string SmallLinearStepType = "SmallLinear";
      }

      #endregion
   }
}
