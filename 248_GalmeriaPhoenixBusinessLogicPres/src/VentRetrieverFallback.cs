/*
 * Maps a calculated vent size to a vent name using a fixed size matrix and name tables per
 * earpiece, without consulting the HIPC model. GetVent rounds the size to one decimal and finds
 * the last matrix entry not above it. GetVentName uses that index to pick from a 12-entry array
 * for the earpiece and prefixes the result with HIPC.Vent. Only the eight earpieces in the switch
 * are supported; any other throws ArgumentException.
 */
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Allows retrieval of VentName using the hardcoded vent matrix.
    /// </summary>
    [Export(Implements = new[] { typeof(IVentRetriever) }, IsSingleton = true)]
    internal class VentRetrieverFallback : IVentRetriever
    {
        // False makes the factory select this retriever only when no vent prescription tolerance
        // constant is found for the instrument.
        public bool SupportsVentPrescriptionTolerance => false;

        public string GetVent(double ventSize, string earPiece, HipcConfiguration hipcConfiguration)
        {
            //  0.00mm     3.7dB        Closed
            //  0.77mm    ~4.7dB        0.8mm
            //  1.26mm    ~8.2dB        1.4mm
            //  1.35mm     9.5dB        2.4mm
            //  1.74mm    12.0dB        3.0mm
            //  2.33mm    16.0dB        4.0mm
            //  2.62mm    18.0dB        Medium
            //  2.91mm    20.0dB        4.5mm
            //  3.30mm     22.75dB      5.0mm
            //  3.88mm     26.75dB      Open
            //             31.0dB+      Open

            var ventMatrix = new[] { 0, 0.77702869, 1.262671621, 1.359800207, 1.748314552, 2.33108607, 2.622471828, 2.913857587, 3.302371932, 3.885143449, 4.5, 6.46876384 };
            // Rounding away from zero turns 0.77 into 0.8. That passes the 0.777 entry and selects
            // index 1 instead of 0.
            ventSize = Math.Round(ventSize, 1, MidpointRounding.AwayFromZero);
            // FindIndex returns the first entry greater than the size, so one less is the last
            // entry at or below it. Example: 1.3 stops at 1.3598 (index 3), giving index 2; a size
            // of 0 gives index 0.
            int ventSizeIndex = Array.FindIndex(ventMatrix, sz => sz > ventSize) - 1;
            //when ventsize is larger than maximum available vent size in ventMatrix, the last vent size in ventMatrix will be used
            if (ventSizeIndex < 0) ventSizeIndex = ventMatrix.Length - 1;
            // The index here always lies between 0 and 11, matching the length of every name array
            // below.
            return GetVentName(earPiece, ventSizeIndex);
        }

        // Each case holds exactly 12 names, one per matrix position, so the index from GetVent
        // always fits. Neighbouring positions often repeat a name, which gives the same vent over
        // a range of sizes.
        private static string GetVentName(string earPiece, int ventSizeIndex)
        {
            string[] allVents;
            switch (earPiece)
            {
                case HipcValues.Earpiece.Mould:
                    // Example: index 2 (a size of 1.3) gives HIPC.Vent.Vent0Point8mm. Index 11,
                    // reached by sizes above the top entry, gives HIPC.Vent.OpenVent.
                    allVents = new[] { "Vent0Point8mm", "Vent0Point8mm", "Vent0Point8mm", "Vent0Point8mm", "Vent1Point4mm", "Vent1Point4mm", "Vent1Point4mm", "Vent2Point4mm", "Vent2Point4mm", "Vent3mm", "Vent4mm", "OpenVent" };
                    break;
                case HipcValues.Earpiece.PowerMould:
                    // For PowerMould the last four positions all map to CollectionVent3mm, so
                    // larger sizes stop at that vent.
                    allVents = new[] { "Vent0Point8mm", "Vent0Point8mm", "CollectionVent1mm", "CollectionVent1mm", "CollectionVent1Point4mm", "CollectionVent1Point4mm", "CollectionVent2Point4mm", "CollectionVent2Point4mm", "CollectionVent3mm", "CollectionVent3mm", "CollectionVent3mm", "CollectionVent3mm" };
                    break;
                case HipcValues.Earpiece.PowerPlusMould:
                    // PowerPlusMould tops out at CollectionVent2Point4mm from index 6 onward.
                    allVents = new[] { "Vent0Point8mm", "Vent0Point8mm", "CollectionVent1mm", "CollectionVent1mm", "CollectionVent1Point4mm", "CollectionVent1Point4mm", "CollectionVent2Point4mm", "CollectionVent2Point4mm", "CollectionVent2Point4mm", "CollectionVent2Point4mm", "CollectionVent2Point4mm", "CollectionVent2Point4mm" };
                    break;
                case HipcValues.Earpiece.MicroMouldShort:
                    allVents = new[] { "MicroMouldVent0Point8mm", "MicroMouldVent0Point8mm", "MicroMouldVent0Point8mm", "MicroMouldVent0Point8mm", "MicroMouldVent0Point8mm", "MicroMouldVent0Point8mm", "MicroMouldVent1Point4mm", "MicroMouldVent1Point4mm", "MicroMouldVent1Point4mm", "MicroMouldVent2Point4mm", "MicroMouldVent2Point4mm", "MicroMouldVent2Point4mm" };
                    break;
                case HipcValues.Earpiece.MicroMouldLong:
                    // The long micro variants move to the 1.4mm vent at index 5, one position
                    // earlier than the short ones at index 6.
                    allVents = new[] { "MicroMouldVent0Point8mmLong", "MicroMouldVent0Point8mmLong", "MicroMouldVent0Point8mmLong", "MicroMouldVent0Point8mmLong", "MicroMouldVent0Point8mmLong", "MicroMouldVent1Point4mmLong", "MicroMouldVent1Point4mmLong", "MicroMouldVent1Point4mmLong", "MicroMouldVent2Point4mmLong", "MicroMouldVent2Point4mmLong", "MicroMouldVent2Point4mmLong", "MicroMouldVent2Point4mmLong" };
                    break;
                case HipcValues.Earpiece.MicroShellShort:
                    allVents = new[] { "MicroShellVent0Point8mm", "MicroShellVent0Point8mm", "MicroShellVent0Point8mm", "MicroShellVent0Point8mm", "MicroShellVent0Point8mm", "MicroShellVent0Point8mm", "MicroShellVent1Point4mm", "MicroShellVent1Point4mm", "MicroShellVent1Point4mm", "MicroShellVent2Point4mm", "MicroShellVent2Point4mm", "MicroShellVent2Point4mm" };
                    break;
                case HipcValues.Earpiece.MicroShellLong:
                    allVents = new[] { "MicroShellVent0Point8mmLong", "MicroShellVent0Point8mmLong", "MicroShellVent0Point8mmLong", "MicroShellVent0Point8mmLong", "MicroShellVent0Point8mmLong", "MicroShellVent1Point4mmLong", "MicroShellVent1Point4mmLong", "MicroShellVent1Point4mmLong", "MicroShellVent2Point4mmLong", "MicroShellVent2Point4mmLong", "MicroShellVent2Point4mmLong", "MicroShellVent2Point4mmLong" };
                    break;
                case HipcValues.Earpiece.LiteTip:
                    allVents = new[] { "LiteTipVent0Point7mm", "LiteTipVent0Point7mm", "LiteTipVent0Point7mm", "LiteTipVent0Point7mm", "LiteTipVent0Point7mm", "LiteTipVent0Point7mm", "LiteTipVent0Point8mm", "LiteTipVent0Point8mm", "LiteTipVent0Point8mm", "LiteTipVent1Point2mm", "LiteTipVent1Point2mm", "LiteTipVent1Point2mm" };
                    break;
                default:
                    // Earpieces outside these eight, None included, are rejected here rather than
                    // mapped to a default.
                    throw new ArgumentException("No vents available for earpiece: " + earPiece);
            }

            // The prefix is added here, so the table entries hold only the vent suffix.
            return $"HIPC.Vent.{allVents[ventSizeIndex]}";
        }
    }
}
