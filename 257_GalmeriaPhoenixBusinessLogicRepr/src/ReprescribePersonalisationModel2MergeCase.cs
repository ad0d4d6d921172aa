/*
 * A represcription merge for personalisation model 2. General units come back as copies of the
 * fitted units with no log. Each program takes every fitted unit over the prescribed units, then
 * gets back the prescribed values of listed NoiseSuppression and DECS properties. Both
 * post-processing steps do nothing and report true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   internal sealed class ReprescribePersonalisationModel2MergeCase : DefaultMergeCase
   {
      private const string NoiseSuppressionUnitName = "NoiseSuppression";
      private const string DecsUnitName = "DECS";

      /// <summary>
      /// Maps a unit name to the properties whose prescribed values win over fitted ones. As an
      /// expression-bodied property, each read builds a new Lazy and dictionary.
      /// </summary>
      private static Lazy<Dictionary<string, string[]>> TransferProperties =>
         new(() =>
         {
            Dictionary<string, string[]> dictionary = new();

            dictionary[NoiseSuppressionUnitName] = ["TransientNoiseReductionControl",
                                                    "BeamFormerAndNoiseReductionTransition",
                                                    "BeamformerAdaptationPerformance",
                                                    "DynamicTargetLossCompensation",
                                                    "NoiseReductionAttenuationInSimple",
                                                    "NoiseReductionAttenuationInComplex",
                                                    "NoiseReductionControl"];

            dictionary[DecsUnitName] = ["GainRelax"];
            return dictionary;
         });

      internal override RetainGeneral[] ExcludeGeneral { get; } = [];
      internal override RetainProgram[] ExcludeProgram { get; } = [];

      public ReprescribePersonalisationModel2MergeCase(ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options) : base(represcriptionCause, utilities, options)
      {
      }

      protected override (IEnumerable<ProdRegsUnit>, IEnumerable<TransferLog>) TransferGeneralProdRegs(
              ReprescriptionCause represcriptionCause, IReadOnlyList<ProdRegsUnit> fittedGeneralUnits, IReadOnlyList<ProdRegsUnit> prescribedGeneralUnits,
              ISessionDataWrapper sessionData, StrictSide side)
      {
         // No prescribed general values are carried over: each fitted general unit is copied and
         // the log is empty.
         return ( fittedGeneralUnits.Select(fu => fu.Copy()), []);
      }

      protected override (IEnumerable<ProdRegsUnit>, IEnumerable<TransferLog>) TransferProgramProdRegs(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs,
              ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
      {
         List<TransferLog> transferLogs = new List<TransferLog>();

         // Noise suppression is prescribed by DSL/NPT and all other units are prescribed by fitter
         ProdRegsUnit? prescribedNoiseSuppressionUnit = prescribedProdRegs[programId].ProgramUnits.
            SingleOrDefault(pn => pn.Name == NoiseSuppressionUnitName)?.Copy();

         ProdRegsUnit? prescribedDecsUnit = prescribedProdRegs[programId].ProgramUnits.
            SingleOrDefault(pn => pn.Name == DecsUnitName)?.Copy();

         ProdRegsUnit[] fittedProgramUnits = fittedProdRegs[programId].ProgramUnits;
         // The destination starts as the prescribed program units and is passed by ref to each
         // transfer.
         ProdRegsUnit[] currentProgramUnits = prescribedProdRegs[programId].ProgramUnits;

         foreach (ProdRegsUnit fittedProgramUnit in fittedProgramUnits)
         {
            // Transfers each fitted unit by its own name into the current units; only non-empty
            // logs are kept.
            TransferLog[]? log = TransferProdRegsData.TransferUnit(fittedProgramUnits, ref currentProgramUnits, null, fittedProgramUnit.Name, null, null);
            if (log != null && log.Any())
            {
               transferLogs.AddRange(log);
            }
         }

         // Runs after the full fitted transfer so that the listed NoiseSuppression properties end
         // with their prescribed values, while all other properties keep their fitted ones.
         if(prescribedNoiseSuppressionUnit != null)
         {
            TransferLog[]? log = TransferProdRegsData.TransferProperties([prescribedNoiseSuppressionUnit], ref currentProgramUnits, null, NoiseSuppressionUnitName, programId, TransferProperties.Value[NoiseSuppressionUnitName]);
            if (log != null && log.Any())
            {
               transferLogs.AddRange(log);
            }
         }

         if (prescribedDecsUnit != null)
         {
            // Same restore for DECS, which lists only GainRelax.
            TransferLog[]? log = TransferProdRegsData.TransferProperties([prescribedDecsUnit], ref currentProgramUnits, null, DecsUnitName, programId, TransferProperties.Value[DecsUnitName]);
            if (log != null && log.Any())
            {
               transferLogs.AddRange(log);
            }
         }

         return (currentProgramUnits, transferLogs);
      }

      /// <summary>
      /// No general post-processing for this case; always continues.
      /// </summary>
      protected override bool PostProcessGeneral(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, Phoenix.StrictSide side)
      {
         return true;
      }

      /// <summary>
      /// No program post-processing for this case; always continues.
      /// </summary>
      protected override bool PostProcessProgram(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, Phoenix.StrictSide side, ProgramId programId)
      {
         return true;
      }
   }
}
