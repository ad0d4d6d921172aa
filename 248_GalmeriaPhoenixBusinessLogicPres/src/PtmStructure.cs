/*
 * Splits a dotted PTM name at its last dot into an Id and a Value, treating a name with exactly
 * one dot as a bare variation.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public class PtmStructure
    {
        public string Id { get; set; }
        public string Value { get; set; }

        public static PtmStructure Split(string ptm){
            if (string.IsNullOrEmpty(ptm))
                return null;

            var amountOfDots = ptm.Count(c => c == '.');
            if (amountOfDots == 0)
                return null; // Not a ptm correct string

            // For "PTM.Gain", Id is the whole name and Value stays null, so ToString then yields
            // "PTM.Gain." with a trailing dot.
            if (amountOfDots == 1) {// Is a variation
                return new PtmStructure {
                    Id = ptm
                };
            }
            // For example, "PTM.Template.TV" gives Id "PTM.Template" and Value "TV".
            var index = ptm.LastIndexOf('.');
            return new PtmStructure {
                Value = ptm.Substring(index+1, ptm.Length - index - 1),
                Id = ptm.Substring(0, index)
            };
        }

        public override string ToString()
        {
            return $"{Id}.{Value}";
        }
    }
}
