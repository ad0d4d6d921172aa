/*
 * Wraps the inputs a possible-values selector needs: the sided instrument selection, the trimmer's
 * locator and optional product-registration definitions. From these it resolves which instrument
 * applies and which program template belongs to the program being changed.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    internal class PossibleValuesSelectorArguments
    {
        private readonly TrimmerLocator trimmerLocator;
        private readonly ProdRegDefinition[] prodRegDefinitions;

        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        public PossibleValuesSelectorArguments(Sideable<InstrumentSelectionData> instrumentSelection, TrimmerLocator trimmerLocator, ProdRegDefinition[] prodRegDefinitions = null)
        {
            this.trimmerLocator = trimmerLocator;
            this.prodRegDefinitions = prodRegDefinitions;
            InstrumentSelection = instrumentSelection;
        }

        public ProdRegDefinition[] ProdRegsDefinitions => prodRegDefinitions;

        public HipcConfiguration Instrument
        {
            get
            {
                // The locator's side overrides the selection; the first side in the selection is
                // used only when the locator has no side.
                var strictSide = this.GetAnySide();
                if (!strictSide.HasValue || trimmerLocator.Side.HasValue)
                {
                    strictSide = trimmerLocator.Side;
                }
                return InstrumentSelection.Value(strictSide.Value).InstrumentKey;
            }

        }

        /// <summary>
        /// Returns an empty string when the locator has no program slot or no side can be found.
        /// </summary>
        public string ProgramTemplateOfChangedProgram
        {
            get
            {
                if (trimmerLocator.ProgramSlot.HasValue)
                {
                    var side = trimmerLocator.Side ?? this.GetAnySide();
                    if (!side.HasValue)
                    {
                        return String.Empty;
                    }

                    var programId = ProdRegsUtil.ProgramSlotToProgramId(this.trimmerLocator.ProgramSlot.Value);
                    
                    var template = this.GetProgramTemplate(side.Value, programId);
                    // A shadow program takes its settings from elsewhere, so when both sides are
                    // selected the same program's template on the opposite side is used instead.
                    if (!IsShadowProgram(template))
                    {
                        return template;
                    }
                    if (InstrumentSelection.HasBoth())
                    {
                        return this.GetProgramTemplate(side.Value.Flip(), programId);
                    }

                    return template;
                    
                }

                return String.Empty;
            }
        }
        
        /// <summary>
        /// Plain substring test, so any template name containing either marker counts.
        /// </summary>
        private static bool IsShadowProgram(string programTemplate)
        {
            return programTemplate.Contains("ShadowCalculated") || programTemplate.Contains("ShadowInherit");
        }
        
        private string GetProgramTemplate(StrictSide side, ProgramId programId)
        {
            // Single throws unless exactly one program setup on that side has the given program
            // id.
            return InstrumentSelection.Value(side).Programs.ProgramSetups.Single(item => item.ProgramId == programId).ProgramTemplate;
        }
        
        private StrictSide? GetAnySide()
        {
            // Null when InstrumentSelection is null.
            return this.InstrumentSelection?.StrictSides().FirstOrDefault();
        }
    }
}
