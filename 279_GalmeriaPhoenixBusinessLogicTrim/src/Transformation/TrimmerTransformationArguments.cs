/*
 * Shared context for trimmer transformations: the trimmer definition, its locator, the accessible
 * and read-only register lists and the selected instruments. It also provides helpers that
 * validate values, build trimmer states and look registers up. Single-register lookups default
 * side and program to the locator's, so a transformation usually names only the register. Copies
 * made from a prototype share its register lists, selection data and lazily created tinnitus
 * facade, but each gets its own locator clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class TrimmerTransformationArguments : TrimmerArgumentsBase
    {
        private readonly ITrimmerUtilities utilities;
        /// <summary>
        /// Created on first use of TinnitusEngine from the utilities, definition and registers
        /// given to the first constructor; copies reuse the same Lazy and therefore the same
        /// facade.
        /// </summary>
        private readonly Lazy<TinnitusEngineFacade> tinnitusEngineFacade;

        protected TrimmerTransformationArguments(TrimmerDefinition trimmerDefinition, SystemProdRegs prodRegs, TrimmerLocator trimmerLocator, ITrimmerUtilities utilities)
        {
            this.TrimmerDefinition = trimmerDefinition;
            this.utilities = utilities;
            this.tinnitusEngineFacade = new Lazy<TinnitusEngineFacade>(
                () => new TinnitusEngineFacade(
                          utilities.TinnitusEngine,
                          trimmerDefinition.ClientData,
                          trimmerDefinition.InstrumentSelectionData,
                          prodRegs));
            // Cloned so that later edits to this locator don't reach the caller's.
            this.TrimmerLocator = trimmerLocator.Clone();
        }

        protected TrimmerTransformationArguments(TrimmerTransformationArguments prototype)
        {
            this.TrimmerDefinition = prototype.TrimmerDefinition;
            this.InstrumentSelectionData = prototype.InstrumentSelectionData;
            this.utilities = prototype.utilities;
            this.tinnitusEngineFacade = prototype.tinnitusEngineFacade;
            this.TrimmerLocator = prototype.TrimmerLocator.Clone();
            // The lists are shared by reference, so changes to registers made through a copy show
            // in the prototype too.
            this.AccessibleProdRegs = prototype.AccessibleProdRegs;
            this.ReadOnlyProdRegs = prototype.ReadOnlyProdRegs;
        }

        public List<ProdRegsValue>? ReadOnlyProdRegs { get; set; }

        public Sideable<InstrumentSelectionData>? InstrumentSelectionData { get; set; }

        public TrimmerLocator TrimmerLocator { get; set; }

        public TinnitusEngineFacade TinnitusEngine => this.tinnitusEngineFacade.Value;

        protected bool ValidateSides(TrimmerLocator locator, out string? message)
        {
            // Only HI-scoped locators are checked; any other scope passes with a null message.
            if (locator.Scope == SystemPart.Hi)
            {
                // ReSharper disable once StringLiteralTypo
                if (!locator.Side.HasValue)
                {
                    message = $"Locator {locator} specifies HI scope, but has no side";
                    return false;
                }

                // A side counts as selected only when the selection data holds a non-null entry
                // for it; missing selection data also fails.
                if (this.InstrumentSelectionData?.Value(locator.Side.Value) == null)
                {
                    message = $"Locator {locator} addresses side that is not in selection";
                    return false;
                }
            }

            message = null;
            return true;
        }

        /// <summary>
        /// Derived arguments run this check first and add their own after it.
        /// </summary>
        public virtual bool IsValid(out string? message) => this.ValidateSides(this.TrimmerLocator, out message);

        /// <summary>
        /// True when exactly one instrument (left or right) is selected.
        /// </summary>
        public bool HasOneInstrument() => this.InstrumentSelectionData?.HasOne() == true;

        /// <summary>
        /// Read-only, with no possible or disabled values, for when a trimmer can't be offered.
        /// </summary>
        public TrimmerState CreateEmptyTrimmer()
        {
            return new TrimmerState
            {
                TrimmerValue = new Trimmer
                {
                    Locator = this.TrimmerLocator.Clone(),
                    IsReadOnly = true,
                    DisabledValues = Array.Empty<string>(),
                    PossibleValues = Array.Empty<string>(),
                    Value = string.Empty
                },
            };
        }

        public TrimmerState CreateDefaultStringTrimmer(string? value)
        {
            if (!this.ValidateValue(value, out var message))
            {
                throw new InvalidOperationException(message);
            }

            return new TrimmerState
            {
                TrimmerValue = new Trimmer
                {
                    Locator = this.TrimmerLocator.Clone(),
                    IsReadOnly = this.TrimmerDefinition.Trimmer.IsReadOnly,
                    DisabledValues = Array.Empty<string>(),
                    PossibleValues = this.TrimmerDefinition.StringConfig?.PossibleValues.Clone() as string[],
                    Value = value
                },
            };
        }

        public bool ValidateValue(string? value, out string? message)
        {
            // Without a string config, or with an empty list of possible values, any value passes,
            // including null.
            if (this.TrimmerDefinition.StringConfig?.PossibleValues.Length > 0 &&
                !this.TrimmerDefinition.StringConfig.PossibleValues.Contains(value))
            {
                message = string.Format(
                    "Unrecognized trimmer value: '{0}'. Possible values for trimmer {1} are: {2}",
                    value,
                    this.TrimmerLocator,
                    string.Join(", ", this.TrimmerDefinition.StringConfig.PossibleValues));

                return false;
            }

            message = null;
            return true;
        }

        public TrimmerState CreateDefaultStringTrimmer(int index)
        {
            // An out-of-range index goes on as null, which throws when possible values exist. For
            // example, with three values, index 3 exceeds 2, null isn't listed, so
            // InvalidOperationException is thrown.
            if (index < 0 || index > this.TrimmerDefinition.StringConfig!.PossibleValues.Length - 1)
            {
                return this.CreateDefaultStringTrimmer(null);
            }

            return this.CreateDefaultStringTrimmer(this.TrimmerDefinition.StringConfig.PossibleValues[index]);
        }

        public IEnumerable<TProdReg> GetProdRegs<TProdReg>(
            string? name = null,
            string? unit = null,
            StrictSide? side = default,
            ProgramId? program = default)
            where TProdReg : ProdRegsValue
        {
            // Unlike the single-register lookups, side and program are not defaulted from the
            // locator here.
            return ProdRegsUtil.GetProdRegs<TProdReg>(this.AccessibleProdRegs, name, unit, side, program);
        }

        public bool TryGetProdReg<TProdReg>(
            out TProdReg? prodReg,
            string name,
            string? unit = null,
            StrictSide? side = default,
            ProgramId? program = default,
            bool takeAny = false)
            where TProdReg : ProdRegsValue
        {
            // An unset side and program fall back to the locator's side and the program mapped
            // from its program slot.
            side ??= this.TrimmerLocator.Side;
            program ??= ProdRegsUtil.ProgramSlotToProgramId(this.TrimmerLocator.ProgramSlot);
            prodReg = ProdRegsUtil.GetProdRegIfPossible<TProdReg>(this.AccessibleProdRegs, name, unit, side, program, takeAny);
            return prodReg != null;
        }

        /// <summary>
        /// The register of the trimmer itself on the locator's side and program: the one named as the trimmer, else the
        /// single register of that type its specification gives it (e.g. AntiFeedbackLimitGainMode on AntiFeedback's Mode).
        /// </summary>
        public TProdReg? GetProdReg<TProdReg>()
            where TProdReg : ProdRegsValue
        {
            return TryGetProdReg<TProdReg>(out var own) ? own : GetProdReg<TProdReg>(null);
        }

        public bool TryGetProdReg<TProdReg>(out TProdReg? prodReg)
            where TProdReg : ProdRegsValue
        {
            // Looks up the register named as the locator, using the locator's side and program.
            return TryGetProdReg(out prodReg, this.TrimmerLocator.Name);
        }

        public bool TryGetProdReg<TProdReg>(string name, out TProdReg? prodReg)
            where TProdReg : ProdRegsValue
        {
            return TryGetProdReg(out prodReg, name);
        }

        public TProdReg? GetProdReg<TProdReg>(
            string name,
            string? unit = null,
            StrictSide? side = default,
            ProgramId? program = default)
            where TProdReg : ProdRegsValue
        {
            // Uses the same defaults as TryGetProdReg, but without the takeAny option.
            side ??= this.TrimmerLocator.Side;
            program ??= ProdRegsUtil.ProgramSlotToProgramId(this.TrimmerLocator.ProgramSlot);
            return ProdRegsUtil.GetProdReg<TProdReg>(this.AccessibleProdRegs, name, unit, side, program);
        }

        public IEnumerable<TProdReg?> GetProdRegsForApplicableSides<TProdReg>(string? name = null)
            where TProdReg : ProdRegsValue
        {
            // With no side on the locator and both instruments selected, this collects matches per
            // non-shadow calculated side. Otherwise it matches by name only, across whatever sides
            // the accessible list holds.
            if (this.TrimmerLocator.Side is null && this.InstrumentSelectionData!.HasBoth())
            {
                return this.TrimmerDefinition.NonShadowCalculatedSides.SelectMany(side => this.GetProdRegs<TProdReg>(name, side: side));
            }

            return ProdRegsUtil.GetProdRegs<TProdReg>(this.AccessibleProdRegs, name);
        }
    }
}
