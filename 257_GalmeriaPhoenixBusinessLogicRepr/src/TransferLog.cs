/*
 * Records one property transfer during represcription: the destination unit, the property, the
 * program ("General" when none) and the values before and after. ToString turns it into one line,
 * marked with "*" when the values differ. Arrays of doubles are compared element by element at six
 * fractional digits.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
   /// <summary>
   /// Represcription transfer log
   /// </summary>
   public class TransferLog
   {
      internal TransferLog(string destinationUnit, string destinationProperty, ProgramId? programId)
      {
         Unit = destinationUnit;
         Property = destinationProperty;
         // A null programId means a general-unit transfer and is shown as "General".
         Program = programId == null ? "General" : programId.ToString();
      }

      /// <summary>
      /// Returns the same instance, so it can be chained right after the constructor.
      /// </summary>
      internal TransferLog SetValue(object fromValue, object toValue)
      {
         FromValue = fromValue;
         ToValue = toValue;
         return this;
      }

      internal string Program { get; set; }

      internal string Unit { get; }

      internal string Property { get; }

      internal object FromValue { get; set; }

      internal object ToValue { get; set; }

      private static readonly DoubleComparer DoubleComparer = new(fractionalDigits: 6);

      public override string ToString()
      {
         // Identify same value between "From" and "To" in arrays
         string fromValue = FromValue == null ? "Null" : FromValue.ToString();
         string toValue = ToValue == null ? "Null" : ToValue.ToString();
         // Default equality is by text form, which suits scalar values.
         bool equal = fromValue == toValue;

         if (FromValue is double[] && ToValue is double[])
         {
            if (FromValue != null)
            {
               fromValue = string.Join(", ", (double[])FromValue);
            }

            if (ToValue != null)
            {
               toValue = string.Join(", ", (double[])ToValue);
            }

            // For double arrays the text comparison is replaced by an element comparison, so [1,
            // 2] against [1, 2] gives no "*".
            equal = ((double[])FromValue).SequenceEqual((double[])ToValue, DoubleComparer);
         }

         if (FromValue is double[][] && ToValue is double[][])
         {
            if (FromValue != null)
            {
               fromValue = string.Empty;
               foreach (double[] array in (double[][])FromValue)
               {
                  fromValue += string.Join(", ", array) + Environment.NewLine;
               }
            }

            if (ToValue != null)
            {
               toValue = string.Empty;
               foreach (double[] array in (double[][])ToValue)
               {
                  toValue += string.Join(", ", array) + Environment.NewLine;
               }
            }

            // Each row is ANDed onto the text comparison, which starts true because both jagged
            // arrays print the same type name; rows are indexed by FromValue's length.
            for (int i = 0; i < ((double[][])FromValue).Length; i++)
            {
               equal &= (((double[][])FromValue)[i]).SequenceEqual(((double[][])ToValue)[i], DoubleComparer);
            }
         }

         // Equal values give a line starting with a space, changed ones a "*", for example "*
         // Represcribe transfer General : DECS.GainRelax 1 -> 2".
         return $"{(equal ? String.Empty : "*")} Represcribe transfer {Program} : {Unit}.{Property} {fromValue} -> {toValue}";
      }
   }
}
