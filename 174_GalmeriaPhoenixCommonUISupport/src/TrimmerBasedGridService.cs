/*
 * Works out which entries of a frequency grid are read-only and whether a high-frequency cutoff is
 * active, by reading trimmer values from the current fitting session. Each query builds a trimmer
 * path from system part, side, slot, unit and name, asks the trimmer manager which paths match,
 * then fetches those trimmers by session id. Band read-only state comes from the first boundary
 * found, trying frequency lowering before bimodal cutoff. When neither boundary exists, every
 * entry is read-only.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
  [Export(new[] { typeof(TrimmerBasedGridService) }, IsSingleton = false)]
  public class TrimmerBasedGridService
  {
    // Fixed per instance and used only for the band boundary lookups; the enabled checks pass no
    // side, so they query both sides.
    private readonly StrictSide side;
    // Lazy, so the fitting session and trimmer manager are resolved on the first query rather than
    // at construction.
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<ITrimmerManager> trimmerManager;

    [ImportingConstructor]
    public TrimmerBasedGridService(StrictSide side, Lazy<IFittingSupport> fittingSupport, Lazy<ITrimmerManager> trimmerManager)
    {
      this.side = side;
      this.fittingSupport = fittingSupport;
      this.trimmerManager = trimmerManager;
    }

    // Returns one flag per gap between frequencies, so the result is one shorter than the input
    // and at least one frequency is needed. When both kinds of boundary exist, the frequency
    // lowering boundary is used.
    public bool[] GetReadOnlyStateForCenterFrequencies(double[] crossoverFrequencies, ProgramSlot programSlot)
    {
      MatrixTrimmer frequencyLoweringBoundariesTrimmer = GetBandBoundsTrimmer(SystemPart.Indicator, side, programSlot, "FrequencyLowering", "HighFreqAttSrcBandBoundary");
      if (frequencyLoweringBoundariesTrimmer != null)
      {
        return GetFrequenciesState(crossoverFrequencies, frequencyLoweringBoundariesTrimmer);
      }

      MatrixTrimmer biModalFreqCutOffBoundariesTrimmer = GetBandBoundsTrimmer(SystemPart.Indicator, side, programSlot, "BiModal", "FrequencyCutoffBandBoundary");
      if (biModalFreqCutOffBoundariesTrimmer != null)
      {
        return GetFrequenciesState(crossoverFrequencies, biModalFreqCutOffBoundariesTrimmer);
      }

      return Enumerable.Repeat(true, crossoverFrequencies.Length - 1).ToArray();
    }

    // With no side given, the first trimmer returned from any side decides the answer, and a
    // missing trimmer counts as disabled.
    public bool IsBiModalHfCutOffEnabled(ProgramSlot programSlot)
    {
      Trimmer biModalEnableTrimmer = GetTrimmer(SystemPart.Indicator, null, programSlot, "BiModal", "FrequencyCutoffActive");
      return biModalEnableTrimmer != null && biModalEnableTrimmer.Value == "On";
    }

    public bool IsFrequencyLoweringHfCutoffEnabled(ProgramSlot programSlot)
    {
      if (IsFrequencyLoweringOn(programSlot))
      {
        // The side is left open here, so a RetainSource setting of Off on either side in the
        // given slot counts once lowering is on for that slot.
        var frequencyLoweringTrimmers = GetTrimmers(SystemPart.Indicator, null, programSlot, "FrequencyLowering", "RetainSource");
        if (frequencyLoweringTrimmers != null)
        {
          return frequencyLoweringTrimmers.Any(trimmer => trimmer.Value == "Off");
        }
      }

      return false;
    }

    // True if any side in the slot has lowering enabled set to On; when no trimmer matches, the
    // result is false.
    private bool IsFrequencyLoweringOn(ProgramSlot slot)
    {
      Trimmer[] frequencyLoweringTrimmers = GetTrimmers(SystemPart.Indicator, null, slot, "FrequencyLowering", "FrequencyLoweringEnable");
      if (frequencyLoweringTrimmers == null)
      {
        return false;
      }

      return frequencyLoweringTrimmers.Any(t => t.Value == "On");
    }

    // Unlike GetTrimmers, this fetches matrix trimmers without first checking that any path
    // matched. It yields null when the result is null or empty.
    private MatrixTrimmer GetBandBoundsTrimmer(SystemPart systemPart, StrictSide side, ProgramSlot programSlot, string trimmerUnit, string trimmerName)
    {
      var trimmerPath = TrimmerPath.Create(systemPart, side, programSlot, trimmerUnit, trimmerName);
      var trimmerPaths = trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, trimmerPath);
      var matrixTrimmers = trimmerManager.Value.GetMatrixTrimmers(fittingSupport.Value.SessionId, trimmerPaths);

      return matrixTrimmers?.FirstOrDefault();
    }

    private Trimmer GetTrimmer(SystemPart systemPart, StrictSide? side, ProgramSlot? programSlot, string trimmerUnit, string trimmerName)
    {
      var trimmers = GetTrimmers(systemPart, side, programSlot, trimmerUnit, trimmerName);

      return trimmers?.FirstOrDefault();
    }

    // Returns null rather than an empty array when no path matches, so callers test for null.
    private Trimmer[] GetTrimmers(SystemPart systemPart, StrictSide? side, ProgramSlot? programSlot, string trimmerUnit, string trimmerName)
    {
      var trimmerPath = TrimmerPath.Create(systemPart, side, programSlot, trimmerUnit, trimmerName);
      var trimmerPaths = trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, trimmerPath);

      return trimmerPaths.Length > 0 ? trimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, trimmerPaths) : null;
    }

    // Entry i is false, meaning editable, only when frequency i+1 lies above the value in the
    // matrix's first cell. For frequencies 100, 500, 2000, 6000 and a boundary of 3000, the result
    // is true, true, false.
    private static bool[] GetFrequenciesState(double[] bandFrequencies, MatrixTrimmer frequencyLoweringBoundariesTrimmer)
    {
      bool[] readOnlyNumericBoxes = new bool[bandFrequencies.Length - 1];

      for (int i = 0; i < bandFrequencies.Length - 1; i++)
      {
        var nextCenter = bandFrequencies[i + 1];
        var boundry = frequencyLoweringBoundariesTrimmer.Value[0][0];
        if (nextCenter > boundry)
        {
          readOnlyNumericBoxes[i] = false;
        }
        else
        {
          readOnlyNumericBoxes[i] = true;
        }
      }

      return readOnlyNumericBoxes;
    }

    // Lets callers create an instance for a given side, with the remaining constructor arguments
    // supplied by composition.
    [ImportingFactory]
    public delegate TrimmerBasedGridService Factory(StrictSide side);
  }
}
