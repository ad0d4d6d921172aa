/*
 * Folds each kind of session sequence into one int hash, with one overload per element type, and
 * every overload has the same shape. A null sequence gives 0. Otherwise a running value starts at
 * OffsetValue and, for each element in enumeration order, is multiplied by OffsetBase before that
 * element's hash is added. Element hashes come from the GetHashCodeCore matching the element type.
 * The nested-array overloads send each inner array back into a sequence overload, so equal
 * contents in equal order give equal hashes.
 */
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.DataLogging.GosFile;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
// using Galmeria.Phoenix.Instrumentation;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// This class holds all functions and methods that will be used for getting the hash codes of the objects which are stored in the session.
    /// All items that are stored in the session needs to be added here with an corresponding hash code function.
    /// <see cref="http://msdn.microsoft.com/en-us/library/ms132155.aspx"/>
    /// </summary>
    public static partial class SessionDataComparison
    {

        #region Arrays


        /// <summary>
        /// Null and empty are told apart: null returns 0, while an empty sequence returns
        /// OffsetValue unchanged because the loop never runs.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<StringProdRegs> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (StringProdRegs element in x)
            {
                // Multiplying before adding makes the result depend on order: for element hashes a
                // then b it is (OffsetValue*OffsetBase + a)*OffsetBase + b, so swapping two
                // unequal elements generally changes it.
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Same fold as the StringProdRegs overload, with each element hashed by the
        /// VectorDoubleProdRegs GetHashCodeCore.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<VectorDoubleProdRegs> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (VectorDoubleProdRegs element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Programs are folded in list order, so two lists holding the same programs in a different
        /// order can hash differently.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<ProgramProdRegs> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (ProgramProdRegs element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Each entry's hash comes from the element-level GetHashCodeCore for GenericProgramData,
        /// so two program lists match only when their entries match one by one in the same order.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<GenericProgramData> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (GenericProgramData element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        private static int GetHashCodeCore(this IEnumerable<AutoFitRemFeature> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (AutoFitRemFeature element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Spectra are folded one after another; the running value carries every earlier spectrum's
        /// hash forward through each multiplication.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<AutoFitSpectrum> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (AutoFitSpectrum element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        private static int GetHashCodeCore(this IEnumerable<StringProperty> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (StringProperty element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        private static int GetHashCodeCore(this IEnumerable<PrintRemFeature> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (PrintRemFeature element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Same fold as above, applied to VerifitSpectrum elements.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<VerifitSpectrum> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (VerifitSpectrum element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// A list with one measurement of hash h gives OffsetValue*OffsetBase + h.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<SiiMeasurement> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (SiiMeasurement element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        private static int GetHashCodeCore(this IEnumerable<Question> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (Question element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Data points are folded in enumeration order, so their sequence position is part of the
        /// hash.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<DataPoint> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (DataPoint element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Hashes a jagged array row by row: each row gets its own sequence hash, which is then
        /// folded in here like any element hash.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<double[]> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (double[] element in x)
            {
                // The cast binds the call to the IEnumerable<double> overload, so the row is
                // hashed as its own sequence rather than as a single object.
                currentValue = (currentValue * OffsetBase) + ((IEnumerable<double>)element).GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// The only overload whose elements use the built-in GetHashCode; for an int that is the
        /// value itself, so [1, 2] gives (OffsetValue*OffsetBase + 1)*OffsetBase + 2.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<int> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (int element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCode();
            }

            return currentValue;
        }

        /// <summary>
        /// Tags are folded in order, each hashed by its own GetHashCodeCore.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<MeasurementPointTag> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (MeasurementPointTag element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        private static int GetHashCodeCore(this IEnumerable<AcousticOption> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (AcousticOption element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        private static int GetHashCodeCore(this IEnumerable<Answer> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (Answer element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Rule states are folded in list order, so the position of each state affects the result.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<ProgramAssignmentRuleState> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (ProgramAssignmentRuleState element in x)
            {
                currentValue = (currentValue * OffsetBase) + element.GetHashCodeCore();
            }

            return currentValue;
        }

        /// <summary>
        /// Rows are hashed through the int overload above and then folded here, giving two levels
        /// of the same multiply-and-add.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<int[]> x)
        {
            if (x == null)
                return 0;

            int currentValue = OffsetValue;
            foreach (int[] element in x)
            {
                // The cast selects the IEnumerable<int> overload, so a null row contributes 0 and
                // a row [3] contributes OffsetValue*OffsetBase + 3.
                currentValue = (currentValue * OffsetBase) + ((IEnumerable<int>)element).GetHashCodeCore();
            }

            return currentValue;
        }

        #endregion

    }
}
