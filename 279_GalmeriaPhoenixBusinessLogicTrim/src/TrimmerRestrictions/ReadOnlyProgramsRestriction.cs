using System;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class ReadOnlyProgramsRestriction : TrimmerRestriction
    {
        [XmlArray("ReadOnlyTemplates")]
        public string[] ReadOnlyTemplates { get; set; }

        /// <summary>
        /// Read-only when the program is missing on any checked ear or uses a listed template.
        /// </summary>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            if (!arguments.Locator.ProgramSlot.HasValue)
            {
                // bypassing the restriction because it will be always applied when there is no program
                // because the locator of the TrimmerLocator that the property is being accessed from will be missing it
                return true;
            }

            // With no side in the locator, both ears are checked and either one can make the
            // setting read-only.
            var instrumentSelectionDatas = arguments.Locator.Side == null
                ? arguments.InstrumentSelection.AsEnumerable()
                : new[] { arguments.InstrumentSelection.Value(arguments.Locator.Side.Value) };

            var programId = ProdRegsUtil.ProgramSlotToProgramId(arguments.Locator.ProgramSlot.Value);
            foreach (var instrumentSelectionData in instrumentSelectionDatas)
            {
                var programSetup = Array.Find(instrumentSelectionData.Programs.ProgramSetups, ps => ps.ProgramId == programId);

                if (programSetup == null || this.ReadOnlyTemplates.Contains(programSetup.ProgramTemplate))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
