/*
 * Holds the context of one trimmer evaluation: client data, per-side instrument selection, the
 * current side and program slot, the trimmer spec and its possible-value configs. Side- and
 * program-dependent properties derive views from it and return null unless Side (and, where
 * needed, ProgramSlot) is set and the instrument data has that side. GetProdRegsLocators and
 * GetReadOnlyProdRegsLocators turn the spec's writable or read-only register definitions into
 * concrete register locators. They either match locator patterns against the available registers
 * or build locators from the trimmer locator's scope, side and slot. The shadow-calculation
 * members pick sides by program template.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;
using RangeTrimmerPossibleValues = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors.RangeTrimmerPossibleValues;
using StringTrimmerPossibleValues = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors.StringTrimmerPossibleValues;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

public class TrimmerDefinition
{
    /// <summary>
    /// Falls back to Undefined when ClientData is null, which Copy can produce from a definition
    /// without client data.
    /// </summary>
    public GenderId Gender => ClientData?.ClinicalPatient.Gender ?? GenderId.Undefined;

    /// <summary>
    /// Yields -1 when ClientData is null, so callers must treat negative ages as unknown.
    /// </summary>
    public int AgeInMonths => ClientData?.ClinicalPatient.AgeInMonths ?? -1;

    /// <summary>
    /// Null unless Side is set and the patient's real-ear data contains that side.
    /// </summary>
    public RealEarData? RealEarData =>
        Side.HasValue && ClientData.ClinicalPatient.RealEarData != null && ClientData.ClinicalPatient.RealEarData!.HasSide(Side.Value)
            ? ClientData.ClinicalPatient.RealEarData!.Value(Side.Value)
            : null;

    public ClientData ClientData { get; set; } = null!;

    public StrictSide? Side { get; set; }

    public ProgramSlot? ProgramSlot { get; set; }

    public ProgramSetup? ProgramSetup
    {
        get
        {
            // All three conditions are needed: the side selects the instrument, and the slot is
            // mapped to a ProgramId to index that instrument's Programs.
            if (Side.HasValue && ProgramSlot.HasValue && InstrumentSelectionData.HasSide(Side.Value))
            {
                ProgramId programId = ProgramSlot.Value.ProgramSlotToProgramId();
                return InstrumentSelectionData!.Value(Side.Value)!.Programs[programId];
            }
            return null;
        }
    }

    public Sideable<InstrumentSelectionData> InstrumentSelectionData { get; set; } = null!;

    public HipcConfiguration? HiKey
    {
        get
        {
            // Same side check as ProgramSetup, but no program slot is needed because the key
            // belongs to the instrument.
            if (Side.HasValue && InstrumentSelectionData.HasSide(Side.Value))
            {
                return InstrumentSelectionData.Value(Side.Value)!.InstrumentKey;
            }
            return null;
        }
    }

    public TrimmerSpec Trimmer { get; set; } = null!;

    public GenericSystemData? TemporaryData { get; set; }

    public Sideable<GainsBlockedData>? GainsBlockedData { get; set; }

    /// <summary>
    /// Instrument, client, temporary and gains-blocked data are copied. MatrixConfig, Trimmer and
    /// Metadata are shared with the original. For StringTrimmerPossibleValues and
    /// RangeTrimmerPossibleValues configs, the value arrays become new arrays of the same elements;
    /// other or null configs are kept as they are.
    /// </summary>
    public TrimmerDefinition Copy()
    {

            // The exact-type check means a subclass of either possible-values type is not rebuilt;
            // the copy keeps the same config object as the original.
            TrimmerDefinition st = new TrimmerDefinition()
            {
            InstrumentSelectionData = InstrumentSelectionData.ConvertTo(instrument => instrument.Copy()),
                Side = Side,
                ClientData = ClientData?.Copy(),
                ProgramSlot = ProgramSlot,
                TemporaryData = TemporaryData?.Copy(),
                GainsBlockedData = GainsBlockedData?.ConvertTo(gainBlockedData => gainBlockedData.Copy()),

            StringConfig = StringConfig is StringTrimmerPossibleValues stringValues && stringValues.GetType() == typeof(StringTrimmerPossibleValues) ? new StringTrimmerPossibleValues { PossibleValues = stringValues.PossibleValues?.Select(value => value).ToArray()} : StringConfig,
            RangeConfig = RangeConfig is RangeTrimmerPossibleValues rangeValues && rangeValues.GetType() == typeof(RangeTrimmerPossibleValues) ? new RangeTrimmerPossibleValues { PossibleValues = rangeValues.PossibleValues?.Select(value => value).ToArray()} : RangeConfig,
            MatrixConfig = MatrixConfig,
            Trimmer = Trimmer,
            Metadata = Metadata
        };
        return st;
    }

    public IMatrixTrimmerPossibleValues? MatrixConfig { get; set; }
    public IStringTrimmerPossibleValues? StringConfig { get; set; }
    public IRangeTrimmerPossibleValues? RangeConfig { get; set; }

    public TrimmerMetaData[]? Metadata { get; set; }

    /// <summary>
    /// Uses the spec's writable ProdReg list. Like the private overload, it is lazy, so nothing is
    /// checked until enumeration starts.
    /// </summary>
    public IEnumerable<HiProdRegsLocator> GetProdRegsLocators(TrimmerLocator trimmerLocator, HiProdRegsLocator[] allProdRegs) =>
        GetProdRegsLocators(trimmerLocator, allProdRegs, false);

    /// <summary>
    /// Iterator method: the name check and every filter run only when the result is enumerated, and
    /// run again on each enumeration.
    /// </summary>
    private IEnumerable<HiProdRegsLocator> GetProdRegsLocators(TrimmerLocator trimmerLocator, HiProdRegsLocator[] allProdRegs, bool readOnlyProdRegs)
    {
        // Thrown on the first MoveNext, not when the method is called, because this is an
        // iterator.
        if (trimmerLocator.Name != Trimmer.TrimmerName)
        {
            throw new InvalidOperationException("GetProdRegsLocators: wrong trimmer name" + trimmerLocator.Name);
        }

        // An invalid locator yields an empty sequence rather than an error.
        if (!trimmerLocator.IsValid())
        {
            yield break;
        }

        // readOnlyProdRegs selects which spec list is expanded; a null list yields nothing.
        var prodRegList = readOnlyProdRegs ? Trimmer.ReadOnlyProdReg : Trimmer.ProdReg;
        if (prodRegList == null)
        {
            yield break;
        }

        // A single definition carrying locator patterns switches to pattern matching; any other
        // shape, including several definitions, builds locators per definition.
        if (prodRegList.Length == 1 && prodRegList.Single().ProdRegsLocators != null
                                    && prodRegList.Single().ProdRegsLocators!.Any())
        {
            foreach (var raw in prodRegList[0].ProdRegsLocators!)
            {
                HiProdRegsLocator elementLocator = HiProdRegsLocator.Parse(raw);

                var query = allProdRegs.AsEnumerable();
                // When a pattern part is set, registers lacking that part are excluded; for
                // example, a pattern with a Scope drops every register whose Scope is null.
                if (elementLocator.Scope.HasValue)
                    query = query.Where(item => item.Scope.HasValue && item.Scope.Value.Equals(elementLocator.Scope.Value));

                if (elementLocator.Side.HasValue)
                    query = query.Where(item => item.Side.HasValue && item.Side.Value.Equals(elementLocator.Side.Value));

                // Unlike scope and side, registers with no ProgramId still pass, so system-level
                // registers match a program-specific pattern.
                if (elementLocator.ProgramId.HasValue)
                    query = query.Where(item => !item.ProgramId.HasValue || item.ProgramId.Value.Equals(elementLocator.ProgramId.Value));

                // "*" in Unit or Name matches any value.
                if (!elementLocator.Unit.Equals("*"))
                    query = query.Where(item => item.Unit.Equals(elementLocator.Unit));

                if (!elementLocator.Name.Equals("*"))
                    query = query.Where(item => item.Name.Equals(elementLocator.Name));

                // The trimmer's own side narrows the result further, so a side-less pattern still
                // returns only that side's registers.
                if (trimmerLocator.Side.HasValue)
                    query = query.Where(item =>
                        item.Side.HasValue && item.Side.Value.Equals(trimmerLocator.Side));

                // Matches are not de-duplicated; a register matched by two patterns is yielded
                // twice.
                foreach (HiProdRegsLocator locator in query)
                {
                    yield return locator;
                }
            }
        }
        else
        {
            foreach (var prodRegDefinition in prodRegList)
            {
                // Binaural definitions always give one system-level locator with no side or
                // program, whatever the trimmer's scope.
                if (prodRegDefinition.ProdRegsScope == ProdRegsScope.Binaural)
                {
                    yield return new HiProdRegsLocator(SystemPart.System, null, null, prodRegDefinition.Unit,
                        prodRegDefinition.Name, prodRegDefinition.Optional);
                    continue;
                }

                // A system-scope trimmer expands each definition to one locator per side present
                // in InstrumentSelectionData.
                if (trimmerLocator.Scope!.Value == SystemPart.System)
                {
                    foreach (var hiProdRegLocBin in GetSideableBinauralProdRegsLocators(prodRegDefinition))
                    {
                        if (prodRegDefinition.ProdRegsScope == ProdRegsScope.Program)
                        {
                            // With a slot, the per-side locator gets that slot's ProgramId;
                            // without one, it is matched against allProdRegs to find the
                            // program-level registers.
                            if (trimmerLocator.ProgramSlot is not null)
                            {
                                yield return hiProdRegLocBin.CloneWithProgram(trimmerLocator.ProgramSlot
                                    .Value.ProgramSlotToProgramId());
                            }
                            else
                            {
                                var query = allProdRegs.AsEnumerable();
                                // The per-side locator always has Program scope and a side, so
                                // both filters apply here; a null, empty or "*" unit or name
                                // matches any register.
                                if (hiProdRegLocBin.Scope.HasValue)
                                    query = query.Where(item => item.Scope.HasValue && item.Scope.Value.Equals(hiProdRegLocBin.Scope.Value));

                                if (hiProdRegLocBin.Side.HasValue)
                                    query = query.Where(item => item.Side.HasValue && item.Side.Value.Equals(hiProdRegLocBin.Side.Value));

                                if (!string.IsNullOrEmpty(prodRegDefinition.Unit) && !prodRegDefinition.Unit.Equals("*"))
                                    query = query.Where(item => item.Unit.Equals(prodRegDefinition.Unit));

                                if (!prodRegDefinition.Name.Equals("*") && !string.IsNullOrEmpty(prodRegDefinition.Name))
                                    query = query.Where(item => item.Name.Equals(prodRegDefinition.Name));

                                foreach (HiProdRegsLocator locator in query)
                                {
                                    yield return locator;
                                }
                            }
                        }
                        else
                        {
                            // Non-program definitions give the per-side locator unchanged, with no
                            // program id.
                            yield return hiProdRegLocBin;
                        }
                    }
                    continue;
                }

                // A program-scope trimmer gives one locator on its own side; the ProgramId is set
                // only for Program-scoped definitions. Other scopes produce nothing for the
                // definition.
                if (trimmerLocator.Scope!.Value == SystemPart.Program)
                {
                    ProgramId? programId = prodRegDefinition.ProdRegsScope != ProdRegsScope.Program
                        ? null
                        : trimmerLocator.ProgramSlot.ProgramSlotToProgramId();

                    yield return new HiProdRegsLocator(SystemPart.Program, trimmerLocator.Side, programId,
                        prodRegDefinition.Unit, prodRegDefinition.Name, prodRegDefinition.Optional);
                }
            }
        }
    }

    /// <summary>
    /// Extracts the locators of all available registers and expands the writable definitions
    /// against them.
    /// </summary>
    public IEnumerable<HiProdRegsLocator> GetProdRegsLocators(TrimmerLocator trimmerLocator,
        SystemProdRegs prodRegs)
    {
        var trimmerData = prodRegs.ProdRegs().Select(item => item.Locator).ToArray();
        return GetProdRegsLocators(trimmerLocator, trimmerData, false);
    }

    /// <summary>
    /// Same as above, but expands the spec's ReadOnlyProdReg list.
    /// </summary>
    public IEnumerable<HiProdRegsLocator> GetReadOnlyProdRegsLocators(TrimmerLocator trimmerLocator,
        SystemProdRegs prodRegs)
    {
        var trimmerData = prodRegs.ProdRegs().Select(item => item.Locator).ToArray();
        return GetProdRegsLocators(trimmerLocator, trimmerData, true);
    }

    /// <summary>
    /// False without a slot or unless both sides are present. For example, if only the left
    /// program's template contains "ShadowCalculated", one element matches and the result is true.
    /// SingleOrDefault allows at most one match, so it throws when both sides match.
    /// </summary>
    public bool IsShadowCalculated()
    {
        if (ProgramSlot is null || !InstrumentSelectionData!.HasBoth()) return false;

        var slot = ProgramSlot.Value;
        var programId = slot.ProgramSlotToProgramId();

        return InstrumentSelectionData!.AsEnumerable().SingleOrDefault(e =>
            e.Programs[programId] is { } program &&
            !string.IsNullOrEmpty(program.ProgramTemplate) &&
            program.ProgramTemplate!.Contains("ShadowCalculated")) is not null;
    }

    /// <summary>
    /// Without a slot, every present side is returned. With a slot, a side is returned when its
    /// program's template is empty or lacks "ShadowCalculated".
    /// </summary>
    public IEnumerable<StrictSide> NonShadowCalculatedSides
    {
        get
        {
            if (ProgramSlot is null)
            {
                foreach (var strictSide in InstrumentSelectionData!.StrictSides().AsEnumerable())
                {
                    yield return strictSide;
                }
                yield break;
            }

            var slot = ProgramSlot.Value;
            var programId = slot.ProgramSlotToProgramId();

            foreach (var strictSide in InstrumentSelectionData!.StrictSides().AsEnumerable())
            {
                var program = InstrumentSelectionData!.Value(strictSide).Programs[programId];
                if (string.IsNullOrEmpty(program.ProgramTemplate) ||
                    !program.ProgramTemplate!.Contains("ShadowCalculated"))
                {
                    yield return strictSide;
                }
            }
        }
    }

    /// <summary>
    /// Makes one Program-scope locator per present side with no program id; the system-scope branch
    /// later adds the program or matches it.
    /// </summary>
    private IEnumerable<HiProdRegsLocator> GetSideableBinauralProdRegsLocators(ProdRegDefinition prodReg)
    {
        foreach (StrictSide strictSide in InstrumentSelectionData!.StrictSides())
        {
            HiProdRegsLocator hiProdRegsLocator =
                new HiProdRegsLocator(SystemPart.Program, strictSide, null, prodReg.Unit, prodReg.Name, prodReg.Optional);
            yield return hiProdRegsLocator;
        }
    }
}
