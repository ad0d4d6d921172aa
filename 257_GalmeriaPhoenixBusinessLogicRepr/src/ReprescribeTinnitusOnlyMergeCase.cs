/*
 * A tinnitus-only represcription merge that keeps the fitted model and pulls in just the tinnitus
 * settings from the prescribed one. At general level it transfers LocalTinnitusVolumeControlEnable
 * and the InfoTSGOnP1 to P4 flags. At program level, when tinnitus applies, it transfers the
 * TinnitusLocalVolumeControl and TinnitusVolume units and TinnitusSound. Both post-processing
 * steps are no-ops returning true.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   internal sealed class ReprescribeTinnitusOnlyMergeCase : DefaultMergeCase
   {
      internal override RetainGeneral[] ExcludeGeneral { get; } = [];
      /// <summary>
      /// Tinnitus is the only program entry in this case's exclusion list.
      /// </summary>
      internal override RetainProgram[] ExcludeProgram { get; } = [RetainProgram.Tinnitus];

      public ReprescribeTinnitusOnlyMergeCase(ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options) : base(represcriptionCause, utilities, options)
      {
      }

      protected override (IEnumerable<ProdRegsUnit>, IEnumerable<TransferLog>) TransferGeneralProdRegs(
         ReprescriptionCause represcriptionCause, IReadOnlyList<ProdRegsUnit> fittedGeneralUnits, IReadOnlyList<ProdRegsUnit> prescribedGeneralUnits,
         ISessionDataWrapper sessionData, StrictSide side)
      {
         List<TransferLog> transferLogs = new List<TransferLog>();

         // Copies of the fitted general units act as the destination, so the prescribed values
         // land on copies.
         ProdRegsUnit[] fittedProdRegUnits = fittedGeneralUnits.Select(fu => fu.Copy()).ToArray();

         #region Receiver : Phoenix.DeviceSupport.WX3.Instrument.Features.HearingAid.LocalControl.LocalTinnitusVolumeControlEnable
         // Takes one property of the LocalControl unit from the prescribed general units.
         TransferLog[]? tinnitusLocalVolumeControlEnablelog = TransferProdRegsData.TransferProperties(prescribedGeneralUnits, ref fittedProdRegUnits, null, "LocalControl", null, ["LocalTinnitusVolumeControlEnable"]);

         transferLogs.AddRange(tinnitusLocalVolumeControlEnablelog);

         #region Sender - Phoenix.DeviceSupport.WX3.Instrument.Features.HearingAid.ProgramInfo.InfoTSGOnP1

         // One ProgramInfo flag per program slot, P1 to P4; each is transferred in its own call.
         string[] zero5TinnitusInfoTsgOnPropertyByProgramId = ["InfoTSGOnP1", "InfoTSGOnP2", "InfoTSGOnP3", "InfoTSGOnP4"];

         foreach (var unit in zero5TinnitusInfoTsgOnPropertyByProgramId)
         {
            TransferLog[]? tinnitusinfoTSGOnlog = TransferProdRegsData.TransferProperties(prescribedGeneralUnits,
               ref fittedProdRegUnits, null, "ProgramInfo", null, [unit]);

            transferLogs.AddRange(tinnitusinfoTSGOnlog);
         }

         #endregion
         
         #endregion
         
         return (fittedProdRegUnits, transferLogs);
      }

      protected override (IEnumerable<ProdRegsUnit>, IEnumerable<TransferLog>) TransferProgramProdRegs(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs,
         ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
      {
         List<TransferLog> transferLogs = new List<TransferLog>();

         // The destination comes from a copy of the fitted model; the source is the prescribed
         // program's units.
         ProdRegsUnit[] fittedProgramUnits = fittedProdRegs.Copy()[programId].ProgramUnits;
         ProdRegsUnit[] currentProgramUnits = prescribedProdRegs[programId].ProgramUnits;

         // All three must hold: the instrument supports tinnitus, some fitted program has tinnitus
         // enabled, and this program's template supports it. Otherwise the fitted units return
         // with an empty log.
         if (!(sessionData.InstrumentSupportsTinnitus && tinnitusEngine.IsTinnitusEnabledForAnyProgram(fittedProdRegs)
         && tinnitusEngine.IsTinnitusSupportedByProgramTemplate(sessionData.InstrumentSelectionData.Value(side).InstrumentKey, sessionData.InstrumentSelectionData.Value(side).InstrumentGeneration, programInfo.ProgramTemplate(programId))))
         {
            return (fittedProgramUnits, transferLogs);
         }

         #region Receiver : Phoenix.DeviceSupport.WX3.Instrument.Features.HearingAid.TinnitusLocalVolumeControl.LocalTinnitusMode

         // Whole unit from prescribed into fitted; a null log is skipped.
         TransferLog[]? localTinnitusModeLog = TransferProdRegsData.TransferUnit(currentProgramUnits, ref fittedProgramUnits, null, "TinnitusLocalVolumeControl", null, null);
         if (localTinnitusModeLog != null)
         {
            transferLogs.AddRange(localTinnitusModeLog);
         }
         #endregion

         #region Sender - Phoenix.DeviceSupport.WX3.Instrument.Features.HearingAid.TinnitusVolume.OnfieldTinnitusVolume (0-5)

         TransferLog[]? tinnitusVolumeLog = TransferProdRegsData.TransferUnit(currentProgramUnits, ref fittedProgramUnits, null, "TinnitusVolume", null, null);
         if (tinnitusVolumeLog != null)
         {
            transferLogs.AddRange(tinnitusVolumeLog);
         }
         #endregion

         #region Sender - Phoenix.DeviceSupport.WX3.Instrument.Features.HearingAid.TinnitusSound.SignalGeneratorOn (*hih.pm boolean)

         // Unlike the two unit transfers above, this call passes SignalGeneratorOn in the fifth
         // argument, which those calls leave null.
         TransferLog[]? tinnitusSignalGeneratorLog = TransferProdRegsData.TransferUnit(currentProgramUnits, ref fittedProgramUnits, null, "TinnitusSound", ["SignalGeneratorOn"], null);
         if (tinnitusSignalGeneratorLog != null)
         {
            transferLogs.AddRange(tinnitusSignalGeneratorLog);
         }
         #endregion

         return (fittedProgramUnits, transferLogs);
      }


      /// <summary>
      /// No general post-processing; always continues.
      /// </summary>
      protected override bool PostProcessGeneral(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, Phoenix.StrictSide side)
      {
         return true;
      }

      /// <summary>
      /// No program post-processing; always continues.
      /// </summary>
      protected override bool PostProcessProgram(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, Phoenix.StrictSide side, ProgramId programId)
      {
         return true;
      }
   }
}
