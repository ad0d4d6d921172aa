/*
 * Compares session data structurally. Each array overload treats two nulls as equal and one null
 * as unequal, then requires equal lengths and equal elements pairwise at the same index, handing
 * each element to the AreEqualCore overload for its type. Arrays and lists of plain values use
 * SequenceEqual with the element type's default equality, a few single types defer to their own
 * Equals, and two small holders compare named members. Order counts everywhere: the same items in
 * another order are unequal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The hash seeds and the comparisons of arrays, lists and small value holders that the other parts
/// of the comparison call.
/// </summary>
public static partial class SessionDataComparison
{
    /// <summary>
    /// Every hash combiner starts from OffsetValue and, for each field, multiplies by OffsetBase
    /// before adding the field's hash.
    /// </summary>
    private const int OffsetValue = 17;

    /// <summary>
    /// For two fields with hashes 1 and 2: 17 × 23 = 391, plus 1 gives 392; 392 × 23 = 9016, plus 2
    /// gives 9018. Swapping the fields gives a different result, so the combiners depend on field
    /// order. Large products wrap around under C#'s default unchecked arithmetic.
    /// </summary>
    private const int OffsetBase = 23;

    /// <summary>
    /// Elements go to the AreEqualCore overload for AutoFitSpectrum, which is chosen at compile
    /// time from the element type. Every array overload below follows the same three steps.
    /// </summary>
    static bool AreEqualCore(AutoFitSpectrum[] x, AutoFitSpectrum[] y) {
        // Checking nulls first keeps the Length reads below from throwing. x == y is reference
        // equality here, so two nulls give true, and a null against any array, even an empty one,
        // gives false.
        if (x == null || y == null) {
            return x == y;
        }
        // Differing lengths end the comparison before any element is read. Two empty arrays pass
        // this check and the loop, so they count as equal.
        if (x.Length != y.Length) {
            return false;
        }
        // The loop stops at the first unequal pair, so later elements are not compared. Index i
        // pairs x[i] only with y[i]; the loop never searches for a match elsewhere.
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(StringProperty[] x, StringProperty[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// These DataPoint elements are the kind that UsageLogging and VolumeControlLogging keep in
    /// their distribution and setting arrays.
    /// </summary>
    static bool AreEqualCore(MemoryDataManager.DataPoint[] x, MemoryDataManager.DataPoint[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(VerifitSpectrum[] x, VerifitSpectrum[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(ProdRegsUnit[] x, ProdRegsUnit[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(GenericDataValue[] x, GenericDataValue[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(QuestionnaireElement[] x, QuestionnaireElement[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(PrintRemFeature[] x, PrintRemFeature[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(BlePairedDevice[] x, BlePairedDevice[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(AutoFitRemFeature[] x, AutoFitRemFeature[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each Sideable&lt;MemorySession&gt; element goes to its own overload, which decides how the
    /// sided values inside are matched; this overload only pairs the elements by index.
    /// </summary>
    static bool AreEqualCore(Sideable<MemoryDataManager.MemorySession>[] x, Sideable<MemoryDataManager.MemorySession>[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// PropertyBase elements reach the PropertyBase overload by their static type, so the
    /// comparison that runs is fixed at compile time whatever each element's runtime type is.
    /// </summary>
    static bool AreEqualCore(PropertyBase[] x, PropertyBase[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(WorksheetNeed[] x, WorksheetNeed[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(VerifitMeasurementResult[] x, VerifitMeasurementResult[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(VectorDoubleProdRegs[] x, VectorDoubleProdRegs[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(StringProdRegs[] x, StringProdRegs[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(SoundEqualizerData[] x, SoundEqualizerData[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(SiiMeasurement[] x, SiiMeasurement[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(Question[] x, Question[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(ProgramSetup[] x, ProgramSetup[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(ProgramProdRegs[] x, ProgramProdRegs[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(ProgramGainsBlocked[] x, ProgramGainsBlocked[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(PersonalizationRule[] x, PersonalizationRule[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(PediatricAgeGroup[] x, PediatricAgeGroup[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each VolumeControlLogging item is compared pairwise, and each item in turn holds a DataPoint
    /// array of the kind compared above.
    /// </summary>
    static bool AreEqualCore(MemoryDataManager.VolumeControlLogging[] x, MemoryDataManager.VolumeControlLogging[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(MemoryDataManager.Summary[] x, MemoryDataManager.Summary[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(MemoryDataManager.LoggingProgram[] x, MemoryDataManager.LoggingProgram[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each tag is passed to the single MeasurementPointTag overload further down, which leaves the
    /// decision to the tag's own Equals.
    /// </summary>
    static bool AreEqualCore(MeasurementPointTag[] x, MeasurementPointTag[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(MatrixDoubleProdRegs[] x, MatrixDoubleProdRegs[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(GenericProgramData[] x, GenericProgramData[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    static bool AreEqualCore(DoubleProdRegs[] x, DoubleProdRegs[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A subtype of ClientConsentBase in the array is still compared through the ClientConsentBase
    /// overload, because the overload is chosen by the array's element type.
    /// </summary>
    static bool AreEqualCore(ClientConsentBase[] x, ClientConsentBase[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Two arrays holding the same items in a different order, such as [a, b] and [b, a], are
    /// unequal here.
    /// </summary>
    static bool AreEqualCore(BatteryReplacement[] x, BatteryReplacement[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// In this jagged array the outer level checks null and length here, and each row goes to the
    /// double[] overload. Rows may differ in length as long as both sides match row by row:
    /// [[1,2],[3]] equals [[1,2],[3]] but not [[1,2,3]].
    /// </summary>
    static bool AreEqualCore(double[][] x, double[][] y) {
        if (x == null || y == null) {
            return x == y;
        }
        if (x.Length != y.Length) {
            return false;
        }
        for (int i = 0; i < x.Length; i++) {
            if (!AreEqualCore(x[i], y[i])) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// SequenceEqual uses double's default equality, which counts NaN as equal to NaN and 0.0 as
    /// equal to -0.0. Otherwise it demands an exact match with no tolerance, so 0.1 + 0.2 against
    /// 0.3 gives false.
    /// </summary>
    static bool AreEqualCore(double[] x, double[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    /// <summary>
    /// Strings are compared ordinally and case-sensitively, so "Left" and "left" differ, and a null
    /// element equals only a null element at the same index.
    /// </summary>
    static bool AreEqualCore(string[] x, string[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    /// <summary>
    /// SequenceEqual checks length as it walks, so [1, 2, 3] against [1, 2] gives false when y ends
    /// first.
    /// </summary>
    static bool AreEqualCore(int[] x, int[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    /// <summary>
    /// Bytes are compared one by one in order. SequenceEqual itself catches a difference in length,
    /// so no separate length check is needed.
    /// </summary>
    static bool AreEqualCore(byte[] x, byte[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    static bool AreEqualCore(uint[] x, uint[] y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    /// <summary>
    /// Lists use the same null rule as arrays. SequenceEqual walks both lists in order, so only the
    /// items count, not the list capacity.
    /// </summary>
    static bool AreEqualCore(List<string> x, List<string> y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    /// <summary>
    /// Unlike the array overloads, this one does not hand the EusEntry items to an AreEqualCore
    /// overload. SequenceEqual uses EusEntry's default equality, so the result rests on how
    /// EusEntry defines Equals.
    /// </summary>
    static bool AreEqualCore(List<EusEntry> x, List<EusEntry> y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.SequenceEqual(y);
    }

    /// <summary>
    /// The static object.Equals returns true for the same reference or two nulls and false when
    /// only one is null; otherwise it calls x.Equals(y). This overload and the next four therefore
    /// follow each type's own Equals, which is reference equality for a class that does not
    /// override it.
    /// </summary>
    static bool AreEqualCore(HiProdRegsLocator x, HiProdRegsLocator y) {
        return Equals(x, y);
    }

    static bool AreEqualCore(ProgramAssignmentRuleState x, ProgramAssignmentRuleState y) {
        return Equals(x, y);
    }

    static bool AreEqualCore(AutoFitSpectrumId x, AutoFitSpectrumId y) {
        return Equals(x, y);
    }

    /// <summary>
    /// This is reached from the MeasurementPointTag array overload above, and it gives true for a
    /// null tag only when the other tag is null too.
    /// </summary>
    static bool AreEqualCore(MeasurementPointTag x, MeasurementPointTag y) {
        return Equals(x, y);
    }

    static bool AreEqualCore(AcousticOption x, AcousticOption y) {
        return Equals(x, y);
    }

    /// <summary>
    /// Only Value and Reason decide the result, both compared with ==. Two distinct instances with
    /// equal Value and Reason are equal, and null equals only null.
    /// </summary>
    static bool AreEqualCore(IsSelectable x, IsSelectable y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.Value == y.Value && x.Reason == y.Reason;
    }

    /// <summary>
    /// Id, IsSelected and Key must all match. The &amp;&amp; chain stops at the first mismatch, so
    /// a differing Id skips the other two checks.
    /// </summary>
    static bool AreEqualCore(Answer x, Answer y) {
        if (x == null || y == null) {
            return x == y;
        }
        return x.Id == y.Id && x.IsSelected == y.IsSelected && x.Key == y.Key;
    }
}
