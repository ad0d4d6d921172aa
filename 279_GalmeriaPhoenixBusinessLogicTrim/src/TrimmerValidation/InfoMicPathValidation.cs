/*
 * Keeps the per-program "InfoMicPathOnP" registers in step with the microphone-input and
 * CROS-mixing registers. When no such register exists, it returns no trimmers. Otherwise it
 * evaluates either the program the change targeted or all four programs, on every side found in
 * the accessible registers. Each evaluation writes "Off" first and then may switch to "On".
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

[Export("InfoMicPathValidation", typeof(ITrimmersValidation), IsSingleton = true)]
internal sealed class InfoMicPathValidation : ITrimmersValidation
{
    public string Name => "InfoMicPathValidation";

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // A substring match on the name decides whether the device has any info-mic-path register
        // at all.
        if (arguments.AccessibleProdRegs.Any(p => p.Name.Contains("InfoMicPathOnP")))
        {
            UpdateInfoMicPathValue(arguments);
            return arguments.TrimmersToValidate;
        }

        return Enumerable.Empty<TrimmerLocator>();
    }

    private readonly IDictionary<ProgramId, string> programToProdRegsMapping = new Dictionary<ProgramId, string>
    {
        {ProgramId.Program1, "InfoMicPathOnP1"},
        {ProgramId.Program2, "InfoMicPathOnP2"},
        {ProgramId.Program3, "InfoMicPathOnP3"},
        {ProgramId.Program4, "InfoMicPathOnP4"}
    };

    private const string CrosSourceMixingName = "CrosSourceMixing";
    private const string MicrophoneInputName = "MicrophoneInput";
    private const string OnValue = "On";
    private const string OffValue = "Off";
    private const string MicOnlyValue = "MicOnly";


    private void UpdateInfoMicPathValue(TrimmerValidateArguments arguments)
    {
        var programIds = new List<ProgramId>();
        // A change tied to one program limits the work to that program; otherwise every program is
        // refreshed.
        var changedForProgram = TrimmerValidateArgumentsHelperMethods.ChangedForProgram(arguments);
        if (changedForProgram != null)
        {
            programIds.Add(changedForProgram.Value);
        }
        else
        {
            programIds.AddRange(new[] {ProgramId.Program1, ProgramId.Program2, ProgramId.Program3, ProgramId.Program4});
        }

        foreach (var programId in programIds)
        {
            // Sides come from all accessible registers, so null sides can appear here and are
            // filtered out in EvaluateInfoMicPath.
            foreach (var side in arguments.AccessibleProdRegs.Select(prodRegs => prodRegs.Locator.Side).Distinct())
            {
                EvaluateInfoMicPath(arguments, side, programId);
            }
        }
    }

    private void EvaluateInfoMicPath(TrimmerValidateArguments arguments, StrictSide? side, ProgramId programId)
    {
        // The MicrophoneInput register doubles as the availability check: if it is absent for this
        // side and program, the path register is left unchanged.
        if (side == null || IsProgramAndSideCombinationAvailable(arguments, side, programId) == null)
        {
            return;
        }

        // The path is "Off" only when MicrophoneInput is "Off" and CrosSourceMixing is "MicOnly".
        // For example, "Off" with a missing CrosSourceMixing register ends as "On", because
        // HasProdRegsValue treats a missing register as a non-match.
        SetInfoMicPathValue(OffValue, arguments, programId, side);

        if (!HasProdRegsValue(MicrophoneInputName, OffValue, arguments, side, programId))
        {
            SetInfoMicPathValue(OnValue, arguments, programId, side);
            return;
        }

        if (!HasProdRegsValue(CrosSourceMixingName, MicOnlyValue, arguments, side, programId))
        {
            SetInfoMicPathValue(OnValue, arguments, programId, side);
            return;
        }
    }

    private static StringProdRegs IsProgramAndSideCombinationAvailable(TrimmerValidateArguments arguments, StrictSide? side, ProgramId programId)
    {
        return GetProdRegs(arguments, MicrophoneInputName, side, programId);
    }

    private bool HasProdRegsValue(string prodRegsValueName, string valueToMatch, TrimmerValidateArguments arguments, StrictSide? side, ProgramId programId)
    {
        var prodRegs = GetProdRegs(arguments, prodRegsValueName, side, programId);
        // A missing register is reported as false rather than throwing.
        return prodRegs != null && prodRegs.Value.Equals(valueToMatch);
    }

    private void SetInfoMicPathValue(string toValue, TrimmerValidateArguments arguments, ProgramId programId, StrictSide? side)
    {
        // The program is encoded in the register name, so null is passed for the program filter;
        // the indexer throws for programs outside the four mapped ones.
        var infoMicProdReg = ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(arguments.AccessibleProdRegs, programToProdRegsMapping[programId],
            unit: null,
            side, null, false);
        if (infoMicProdReg != null)
        {
            infoMicProdReg.Value = toValue;
        }
    }

    private static StringProdRegs GetProdRegs(TrimmerValidateArguments arguments, string prodRegsValueName, StrictSide? side, ProgramId programId)
    {
        return ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(arguments.AccessibleProdRegs, prodRegsValueName, unit: null, side, programId,
            false);
    }
}
