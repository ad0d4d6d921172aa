/*
 * Turns per-side device registers into prescription input: the factory walks the strict sides,
 * reads the FeedbackLimit and VolumeControlGlobal general units and wraps the results in a
 * PrescriptionExternalInfo assigned to that side. A missing unit leaves the matching member null,
 * while a unit that lacks an expected field makes a LINQ Single lookup throw. Copy duplicates both
 * members through their own Copy methods.
 */
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using System;
using System.Linq;
using Galmeria.Phoenix;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

[DataContract]
public class PrescriptionExternalInfo
{
    /// <summary>
    /// Default-built instances start with non-null, empty members.
    /// </summary>
    public PrescriptionExternalInfo()
    {
        MeasuredFeedbackLimit = new MeasuredFeedbackLimit();
        VolumeControlGlobal = new VolumeControlGlobal();
    }

    public PrescriptionExternalInfo(MeasuredFeedbackLimit feedbackLimit, VolumeControlGlobal volumeControl)
    {
        MeasuredFeedbackLimit = feedbackLimit;
        VolumeControlGlobal = volumeControl;
    }

    [DataMember]
    public MeasuredFeedbackLimit? MeasuredFeedbackLimit { get; set; }

    public PrescriptionExternalInfo Copy()
    {
        // A null member stays null in the copy; the null-forgiving operators only silence the
        // compiler warning.
        return new PrescriptionExternalInfo(MeasuredFeedbackLimit?.Copy()!, VolumeControlGlobal?.Copy()!);
    }

    [DataMember]
    public VolumeControlGlobal? VolumeControlGlobal { get; set; }
}

public static class PrescriptionExternalInfoFactory
{
    public static Sideable<PrescriptionExternalInfo?>? CreatePrescriptionExternalInfo(this Sideable<HIProdRegs?>? hiProdRegs)
    {
        // Null registers yield null rather than an empty sideable.
        if (hiProdRegs == null)
        {
            return null;
        }

        var prescriptionExternalInfoSideable = new Sideable<PrescriptionExternalInfo?>();

        foreach (var side in hiProdRegs.StrictSides())
        {
            var prescriptionExternalInfo = new PrescriptionExternalInfo(
                GetFeedbackLimit(hiProdRegs, side)!, GetVolumeControlGlobal(hiProdRegs, side)!);

            prescriptionExternalInfoSideable.Assign(side, prescriptionExternalInfo);
        }

        return prescriptionExternalInfoSideable;
    }

    private static MeasuredFeedbackLimit? GetFeedbackLimit(Sideable<HIProdRegs?> hiProdRegs, StrictSide side)
    {
        // SingleOrDefault returns null when no unit has this name and throws when more than one
        // does.
        var feedbackLimitUnit = hiProdRegs.Value(side).GeneralUnits?.SingleOrDefault(unit => unit.Name == "FeedbackLimit");
        if (feedbackLimitUnit == null)
        {
            return null;
        }

        if (HasFeedbackLimitBeenMeasured(feedbackLimitUnit))
        {
            return new MeasuredFeedbackLimit(feedbackLimitUnit?.VectorDouble?.Single(field => field.Name == "GainLimitFor0dBLoopgain").Value, true);
        }

        // An unmeasured limit still yields an object, with no vector and IsMeasured false, unlike
        // a missing unit, which yields null.
        return new MeasuredFeedbackLimit(null, false);
    }

    private static bool HasFeedbackLimitBeenMeasured(ProdRegsUnit feedbackLimitUnit)
    {
        // A null field list or null value falls back to "False"; bool.Parse accepts "True" or
        // "False" in any case and throws on other text.
        return bool.Parse(feedbackLimitUnit?.StringValue?.Single(field => field.Name == "LimitHasBeenMeasured")?.Value ?? "False");
    }

    private static VolumeControlGlobal? GetVolumeControlGlobal(Sideable<HIProdRegs?> hiProdRegs, StrictSide side)
    {
        var volumeControlUnit = hiProdRegs.Value(side).GeneralUnits?.SingleOrDefault(u => u.Name == "VolumeControlGlobal");

        if (volumeControlUnit == null)
        {
            return null;
        }

        var volumeControlMaxLimitHCP = 0.0;
        var volumeControlMinLimitHCP = 0.0;
        // Both HCP limits are read only when both fields exist; otherwise each stays 0.0, so a
        // unit with only a min field gives min 0.0 and max 0.0.
        if (volumeControlUnit?.DoubleValue?.Any(vcg => vcg.Name == "VolumeControlMinLimitHCP") == true &&
            volumeControlUnit.DoubleValue.Any(vcg => vcg.Name == "VolumeControlMaxLimitHCP"))
        {
            volumeControlMinLimitHCP = DoubleValue(volumeControlUnit, "VolumeControlMinLimitHCP");
            volumeControlMaxLimitHCP = DoubleValue(volumeControlUnit, "VolumeControlMaxLimitHCP");
        }

        // ReserveGain and Type are required, because the Single lookups throw if either is
        // missing.
        return new VolumeControlGlobal(
            StringValue(volumeControlUnit!, "ReserveGain"),
            StringValue(volumeControlUnit!, "Type"),
            volumeControlMaxLimitHCP,
            volumeControlMinLimitHCP);
    }

    private static string StringValue(this ProdRegsUnit unit, string valueName)
    {
        return unit.StringValue.Single(u => u.Name == valueName).Value!;
    }

    private static double DoubleValue(this ProdRegsUnit unit, string valueName)
    {
        return unit.DoubleValue.Single(u => u.Name == valueName).Value;
    }
}
