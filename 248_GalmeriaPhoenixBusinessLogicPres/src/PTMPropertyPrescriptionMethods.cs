/*
 * Derives a program's setting from the P1 reference value according to a PTM property. FollowP1
 * copies the reference value. FollowP1Plus1 and FollowP1Minus1 look the reference value up in a
 * step mapping, built by GetFollowP1Plus1Mapping or GetFollowP1Minus1Mapping from the distinct
 * possible values and the sorted range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal static partial class PTMPropertyPrescriptionMethods
    {
        public static string GetModifiedValueByPTMProperty(this PTMProperty ptmProperty, string referenceValue,
            IEnumerable<string> variations, Dictionary<string, string> mapping, string[] sortedRangeValues)
        {
            // None is treated as an error, not as a default.
            if (ptmProperty.IsEqual(PTMProperty.None))
            {
                throw new PrescriptionException("Trying to prescribe from an PTM empty property.");
            }
            if (ptmProperty.IsEqual(PTMProperty.FollowP1))
            {
                return referenceValue;
            }

            // Possible values are built after the FollowP1 check because copying the reference
            // value needs no mapping.
            string[] possibleValues = GetPossibleValues(variations, mapping);

            if (ptmProperty.IsEqual(PTMProperty.FollowP1Plus1))
            {
                return GetFollowP1Plus1Mapping(possibleValues, sortedRangeValues)[referenceValue];
            }
            if (ptmProperty.IsEqual(PTMProperty.FollowP1Minus1))
            {
                return GetFollowP1Minus1Mapping(possibleValues, sortedRangeValues)[referenceValue];
            }

            // Any other property reaches this point and fails with its name in the message.
            throw new PrescriptionException(FormattableString.Invariant($"No implementation found for {ptmProperty}"));
        }

        private static string[] GetPossibleValues(IEnumerable<string> variations, Dictionary<string, string> mapping)
        {
            // Each variation is translated through mapping and duplicates are dropped. A variation
            // that is missing from mapping makes the Dictionary indexer throw
            // KeyNotFoundException.
            return variations.Select(variant => mapping[variant]).Distinct().ToArray();
        }
    }
}
