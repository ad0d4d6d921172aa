// using Syrora.MpConfig.Contracts.Model;
using System;
// using Unit = Syrora.MpConfig.Contracts.Model.Unit;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   internal partial class ExperienceChangeMergeCase : DefaultMergeCase
   {
      /// <summary>
      /// Stays null until PostProcessGeneral assigns it, so SkipReprescription throws if
      /// PostProcessProgram runs first; PostProcessGeneral sets it to false on entry, so every
      /// later return leaves it true or false.
      /// </summary>
      private bool? skipReprescription;

      /// <summary>
      /// Empty by default; only the second constructor replaces this and ExcludeProgram with
      /// caller-supplied lists.
      /// </summary>
      internal override RetainGeneral[] ExcludeGeneral { get; } = [];

      internal override RetainProgram[] ExcludeProgram { get; } = [];

      public ExperienceChangeMergeCase(ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options) : base(represcriptionCause, utilities, options)
      {
      }

      /// <summary>
      /// Same as the first constructor, except the given exclusion lists replace the empty
      /// defaults.
      /// </summary>
      public ExperienceChangeMergeCase(RetainGeneral[] excludeGeneral, RetainProgram[] excludeProgram, ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options) : base(represcriptionCause, utilities, options)
      {
         this.ExcludeGeneral = excludeGeneral;
         this.ExcludeProgram = excludeProgram;
      }

      /// <summary>
      /// Answers true whatever units are passed.
      /// </summary>
      protected override bool ShouldHandleMergeOfAmInPostProcessGeneral(ProdRegsUnit[] currentUnits) => true;

      /// <summary>
      /// Reads the flag decided by PostProcessGeneral and throws NullReferenceException if that
      /// method has not run yet for this instance.
      /// </summary>
      protected override bool SkipReprescription()
      {
         if (this.skipReprescription == null)
         {
            throw new NullReferenceException("Not yet decided whether to to skip represcription or not");
         }
         return (bool)this.skipReprescription;
      }

      /// <summary>
      /// Carries the saved adaptation step from the prescribed general units into the fitted ones,
      /// then aligns StartStep, EndStep and possibly Mode with it. It then runs the retain-list
      /// processing and decides whether program post-processing will be skipped.
      /// </summary>
      protected override bool PostProcessGeneral(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, Phoenix.StrictSide side)
      {
         this.skipReprescription = false;

         #region AdaptationManageGlobal
         // Moving saved CurrentStep to all other steps. also update step range
         ProdRegsUnit fittedAMGlobal =
            Array.Find(fittedProdRegs.GeneralUnits, (unit) => unit.Name == "AdaptationManagerGlobal");

         // CRC feature "Experience change interview - default over-rides"
         // If Manual Adaptation is disabled by CRC, don't do any tranfer property between units.
         if ((queryVariabilityModel.GetVariant("FSVM.ManualAdaptationManager").Equals(
                 "FSVM.ManualAdaptationManager.NotAvailable")) || fittedAMGlobal == null)
         {
            // Early exit with no transfer when manual adaptation is NotAvailable or the fitted
            // model has no AdaptationManagerGlobal unit; skipping is chosen only when the cause is
            // ExperienceChangeToManualAdaptation.
            this.skipReprescription =
               (this.ReprescriptionCause == ReprescriptionCause.ExperienceChangeToManualAdaptation) ? true : false;
            return true;
         }

         // Keeps the fitted CurrentStep as it was before the transfer below, so the
         // ExperienceChangeToManualAdaptation check near the end can tell whether the transfer
         // changed it.
         DoubleProdRegs? fittedCurrentStepProp = Array.Find(fittedAMGlobal.DoubleValue,
            (p) => p.Name ==
                   AMGlobalProperties.CurrentStep).Copy();
         ProdRegsUnit[] previousModelGeneralUnits = prescribedProdRegs.GeneralUnits;
         ProdRegsUnit[] currentModelGeneralUnits = fittedProdRegs.GeneralUnits;
         // Copies only CurrentStep of the AdaptationManagerGlobal unit from the prescribed general
         // units into the fitted ones.
         TransferProdRegsData.TransferProperties(
            previousModelGeneralUnits,
            ref currentModelGeneralUnits,
            null,
            AdaptationManagerGlobalUnitName,
            null,
            [AMGlobalProperties.CurrentStep]);

         DoubleProdRegs? amGlobalCurrentStep = Array.Find(fittedAMGlobal.DoubleValue,
            (p) => p.Name == AMGlobalProperties.CurrentStep);
         DoubleProdRegs? amGlobalStartStep = Array.Find(fittedAMGlobal.DoubleValue,
            (p) => p.Name == AMGlobalProperties.StartStep);
         if (amGlobalCurrentStep != null && amGlobalStartStep != null)
         {
            // StartStep is moved to the transferred CurrentStep.
            amGlobalStartStep.Value = amGlobalCurrentStep.Value;
         }

         DoubleProdRegs? amGlobalendStep = Array.Find(fittedAMGlobal.DoubleValue,
            (p) => p.Name == "EndStep");
         // EndStep is only raised, never lowered: current 2 and end 1 gives end 2, while current 2
         // and end 3 leaves end at 3.
         if (amGlobalCurrentStep != null && amGlobalendStep != null && amGlobalendStep.Value < amGlobalCurrentStep.Value)
         {
            amGlobalendStep.Value = amGlobalCurrentStep.Value;
         }

         var doubleComparer = new DoubleComparer(fractionalDigits: 3);
         // When both CurrentStep and EndStep equal 3 to three fractional digits, Mode is also
         // taken from the prescribed unit.
         if (amGlobalCurrentStep != null && amGlobalendStep != null && doubleComparer.Equals(amGlobalCurrentStep.Value, 3d) && doubleComparer.Equals(amGlobalendStep.Value, 3d))
         {
            TransferProdRegsData.TransferProperties(
               previousModelGeneralUnits,
               ref currentModelGeneralUnits,
               null,
               AdaptationManagerGlobalUnitName,
               null,
               [AMGlobalProperties.Mode]);
         }

         // End of AmGlobal block
         #endregion

         var postProcessContinued = PostProcessGeneralFromRetainList(sessionData, programInfo, side);

         // For the manual-adaptation cause, if CurrentStep in the current general units still
         // equals the copy saved before the transfer, programs are skipped and true is returned.
         // The result of the retain-list processing is then ignored.
         if (this.ReprescriptionCause ==  ReprescriptionCause.ExperienceChangeToManualAdaptation)
         {
            DoubleProdRegs fittedCurrentStepPropLocal = Array.Find(Array.Find(currentModelGeneralUnits, (unit) => unit.Name == "AdaptationManagerGlobal").DoubleValue, (p) => p.Name == "CurrentStep");
            if (fittedCurrentStepPropLocal.Value.Equals(fittedCurrentStepProp.Value))
            {
               this.skipReprescription = true;
               return true;
            }
         }

         // Otherwise the result of the retain-list processing decides whether processing
         // continues.
         return postProcessContinued;
      }

      /// <summary>
      /// Returns true without the base processing whenever PostProcessGeneral has chosen to skip
      /// represcription.
      /// </summary>
      protected override bool PostProcessProgram(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, Phoenix.StrictSide side, ProgramId programId)
      {
         if (this.SkipReprescription())
         {
            return true;
         }

         return base.PostProcessProgram(sessionData, programInfo, side, programId);
      }
  }
}
