/*
 * Answers program-management questions about an instrument by querying a variability model. The
 * questions cover user program templates, allowed fitting rationales, possible program slots, the
 * standard slot count, gain experience per template, and whether rationales are assigned per
 * program. Every method reads the model through a lazy import, so the model is resolved on the
 * first query and not at construction. Instrument-specific queries first convert the
 * HipcConfiguration key with ToHearingDeviceConfiguration. Global settings such as rationale
 * availability and assignment are read without a key.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    [Export(typeof(IConfigurationAccessor), IsSingleton = true)]
    internal class ConfigurationAccessor : IConfigurationAccessor
    {
        /// <summary>
        /// Nothing creates the model until a query first reads Value; after that, later queries
        /// reuse the same resolved instance.
        /// </summary>
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;

        [ImportingConstructor]
        public ConfigurationAccessor(Lazy<IQueryVariabilityModel> queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public string[] GetUserProgramTemplates(HipcConfiguration instrumentKey)
        {
            var model = this.queryVariabilityModel.Value;
            return model.GetUserProgramTemplates(instrumentKey.ToHearingDeviceConfiguration());
        }

        public string[] GetRationales(HipcConfiguration instrumentKey, string programTemplate)
        {
            string[] availableRationales = null;
            // Only general templates get rationales; for any other template the method returns
            // null, not an empty array.
            if (ProgramManagementToolBox.IsProgramTemplateGeneral(programTemplate))
            {
                var model = this.queryVariabilityModel.Value;
                availableRationales = model.GetVariants("FSVM.FittingRationale");

                // Check if rationales should be filtered by product  model and style
                var rationaleAvailability = model.GetVariant("FSVM.FittingRationaleAvailability");
                // Filtering applies only when the availability variant ends with "ByModelAndFS",
                // ignoring case; a null or different value leaves the full global rationale list
                // in place.
                if (rationaleAvailability != null && rationaleAvailability.EndsWith("ByModelAndFS", StringComparison.OrdinalIgnoreCase))
                {
                    // Get rationales for instrument key from variability model
                    var modelRationales = model.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), "FVM.FittingRationale");
                    // If the model gives no rationale list for this instrument, the global list is
                    // kept unfiltered; otherwise the result keeps the global list's order, minus
                    // entries the instrument lacks.
                    if (modelRationales != null)
                    {
                        // Only keep rationales that occur for the instrument key.
                        availableRationales = availableRationales.Where(r => modelRationales.Contains(r)).ToArray();
                    }
                }
            }

            return availableRationales;
        }

        public string[] GetPossibleSlots(HipcConfiguration instrumentKey, string programTemplate)
        {
            var model = this.queryVariabilityModel.Value;
            // The program template narrows the slot query, and the model's array is returned as
            // is.
            return model.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), programTemplate, "PTM.ProgramSlot");
        }

        public int GetSlotCount(HipcConfiguration instrumentKey)
        {
            var model = this.queryVariabilityModel.Value;
            var slotLimit = model.GetVariant(instrumentKey.ToHearingDeviceConfiguration(), "FVM.NumberofStandardSlots");
            // The variant name is mapped to a count, so "FVM.NumberofStandardSlots.Slots3" gives
            // 3; any other value, null included, falls to the default of 0.
            switch (slotLimit)
            {
                case "FVM.NumberofStandardSlots.Slots1":
                    return 1;
                case "FVM.NumberofStandardSlots.Slots2":
                    return 2;
                case "FVM.NumberofStandardSlots.Slots3":
                    return 3;
                case "FVM.NumberofStandardSlots.Slots4":
                    return 4;
                default:
                    return 0;
            }
        }


        public string GetGainExperience(HipcConfiguration instrumentKey, string template)
        {
            var model = this.queryVariabilityModel.Value;
            return model.GetVariant(instrumentKey.ToHearingDeviceConfiguration(), template, "PTM.GainExperience");
        }
        public Boolean HasRationalePerProgram()
        {
            string attribute = "FSVM.FittingRationaleAssignment";
            string display = attribute + ".RationalePerProgram";
            var model = this.queryVariabilityModel.Value;
            // Returns true only when the global assignment variant equals
            // "FSVM.FittingRationaleAssignment.RationalePerProgram" exactly, because string
            // equality here is ordinal and case-sensitive.
            return model.GetVariant(attribute) == display;
        }
    }
}
