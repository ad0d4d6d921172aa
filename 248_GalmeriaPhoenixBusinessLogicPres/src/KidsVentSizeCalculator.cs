/*
 * Caps a prescribed vent for young clients by their age and by the vent's equivalent diameter.
 * LimitVentForKids forces a closed vent below 48 months. From 48 to 95 months it swaps any vent
 * wider than 2 for a fixed vent per earpiece, taken from a static table, and leaves older clients
 * untouched. The AcousticOption passed in is changed and then returned, so the caller's own object
 * carries the new Value.
 */
using System;
using System.Collections.Generic;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(Implements = new[] {typeof(IKidsVentSizeCalculator)}, IsSingleton = true)]
    internal class KidsVentSizeCalculator : IKidsVentSizeCalculator
    {
        // Model queried for the equivalent diameter of the incoming vent; it is used only in the
        // 48 to 95 month branch.
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        public KidsVentSizeCalculator(IQueryHipcModel hipcModel)
        {
            this.hipcModel = hipcModel;
        }

        public AcousticOption LimitVentForKids(AcousticOption ventOption, string earpiece, ClinicalPatientData client,
            HipcConfiguration hipcConfiguration)
        {
            // Checked before the age rules, so a missing vent value throws even when the age rule
            // would have replaced it.
            if (ventOption?.Value == null)
            {
                throw new PrescriptionException("The vent option parameter has no value or it is null.");
            }
            
            var ventValue = ventOption.Value;
            
            // Below 48 months the earpiece is never inspected, so a null or None earpiece does not
            // throw on this path.
            if (client.AgeInMonths < 48)
            {
                ventValue = HipcValues.Vent.ClosedVent;
            }
            else if (client.AgeInMonths < 96 && hipcConfiguration.GetEquivalentDiameter(hipcModel, ventOption.Value) > 2)
            {
                // Example: a client of 60 months with an incoming vent of equivalent diameter 2.4
                // and a Mould earpiece gets Vent1Point8mm. A diameter of exactly 2 keeps the
                // original vent.
                ventValue = VentForKidsBetween4And7Years(earpiece);
            }

            ventOption.Value = ventValue;
            return ventOption;
        }
        
        // Earpiece-to-vent table for the 48 to 95 month case; each entry returns one fixed vent
        // name.
        private static readonly Dictionary<string, Func<string>> KidsVentDictionary = new Dictionary<string, Func<string>>()
        {
            {HipcValues.Earpiece.Mould, () => HipcValues.Vent.Vent1Point8mm},
            {HipcValues.Earpiece.CustomEarpieceITx, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.CustomEarpieceITxP, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.CustomEarpieceCIC, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.PowerMould, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.PowerMouldPowerPlus1, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.PowerPlusMould, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.CustomEarpieceIIC, () => HipcValues.Vent.OvalVent17x08},
            {HipcValues.Earpiece.MicroMouldShort, () => HipcValues.Vent.MicroMouldVent0Point8mm},
            {HipcValues.Earpiece.MicroMouldLong, () => HipcValues.Vent.MicroMouldVent0Point8mmLong},
            {HipcValues.Earpiece.MicroShellShort, () => HipcValues.Vent.MicroShellVent0Point8mm},
            {HipcValues.Earpiece.MicroShellLong, () => HipcValues.Vent.MicroShellVent0Point8mmLong},
            {HipcValues.Earpiece.PowerMicroShellLong, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.PowerPlusMicroShellLong, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.LiteTip, () => HipcValues.Vent.LiteTipVent0Point7mm},
            {HipcValues.Earpiece.CustomEarpieceITCandITE, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.CustomEarpieceITC, () => HipcValues.Vent.CollectionVent1Point4mm},
            {HipcValues.Earpiece.CustomEarpieceITE, () => HipcValues.Vent.CollectionVent1Point4mm},
        };

        private static string VentForKidsBetween4And7Years(string earpiece)
        {
            if (earpiece == null || earpiece == HipcValues.Earpiece.None)
            {
                throw new InvalidOperationException("No earpiece found");
            }
            
            var exists = KidsVentDictionary.TryGetValue(earpiece, out var action);

            // An earpiece missing from the table yields an empty string, and that string becomes
            // the vent value instead of raising an error.
            return exists ? action() : string.Empty;
        }
    }
}
