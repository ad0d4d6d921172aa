/*
 * Wraps one trimmer action, a TrimmerAction or a MatrixTrimmerAction passed in as a plain object,
 * and builds from it the change arguments and validation arguments that a trimmer run needs. Both
 * are built lazily from the base class's locator, trimmer definition and system prod regs. Change
 * arguments collect the prod regs the trimmer writes, plus copies of its read-only prod regs.
 * Validation arguments collect the trimmers to validate, the prod regs those trimmers touch and
 * the prod regs listed for validation. They also attach a callback that reads the trimmer's
 * previous state from the prod regs snapshot taken at construction. For program linking, a new
 * instance is built with a new locator and only the linked sides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerAccess;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ExecuteAccessArguments
{
    /// <summary>
    /// Adds lazy change and validation arguments to the shared locator, definition and restriction
    /// arguments of the base class.
    /// </summary>
    internal class ExecuteActionArguments : ExecuteAccessArgumentsBase
    {
        /// <summary>
        /// Only TrimmerAction and MatrixTrimmerAction are recognised. Any other object gives a null
        /// locator and leaves both action properties of the change arguments unset.
        /// </summary>
        private readonly object actionObj;
        /// <summary>
        /// Built on first read of TrimmerChangeArguments. Building the validation arguments also
        /// forces it, because they read the change action.
        /// </summary>
        private readonly Lazy<TrimmerChangeArguments> changeArguments;
        private readonly Lazy<TrimmerValidateArguments> validateArguments;
        /// <summary>
        /// Used only by GetPreviousTrimmerValue to read the trimmer's state from a copied
        /// parameter.
        /// </summary>
        private readonly ITrimmerStateAccessor accessor;
        /// <summary>
        /// This instance value, not parameter.TemporaryData, goes into the validation arguments and
        /// into the parameter built for program linking.
        /// </summary>
        private readonly GenericSystemData temporaryData;

        /// <summary>
        /// Creeer de change argumenten
        /// </summary>
        /// <returns>De wijzig-argumenten</returns>
        private TrimmerChangeArguments CreateTrimmerChangeArguments()
        {
            // Assigned in the finally block, so a value is always built when the try block either
            // succeeds or fails with one of the caught exception types.
            TrimmerChangeArguments trimmerChangeArguments = default;
            IEnumerable<HiProdRegsLocator>? changeLocators = TrimmerDefinition.GetProdRegsLocators(Locator, systemProdReg);
            // Materialised once, so that Any and SelectProdRegs do not each run the query again.
            var readOnlyLocators = TrimmerDefinition.GetReadOnlyProdRegsLocators(Locator, systemProdReg).ToArray();
            List<ProdRegsValue> changeProds = new List<ProdRegsValue>();
            List<ProdRegsValue> readOnlyProdRegs = new List<ProdRegsValue>();
            // If a selection throws InvalidOperationException or NullReferenceException, a warning
            // is logged and the lists keep their last value. If the first selection fails, both
            // lists stay empty; if the second fails, changeProds is kept and the read-only list
            // stays empty.
            try
            {
                changeProds = ProdRegsUtil.SelectProdRegs(systemProdReg, changeLocators);
                if (readOnlyLocators.Any())
                {
                    // Read-only values go through DeepCopy, whereas changeProds keeps the selected
                    // values as SelectProdRegs returns them.
                    readOnlyProdRegs = ProdRegsUtil.SelectProdRegs(systemProdReg, readOnlyLocators)
                        .Select(pr => pr.DeepCopy())
                        .ToList();
                }
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is NullReferenceException)
            {
                Logging.Log().Warn(string.Format(CultureInfo.InvariantCulture, "We could not retrieve prod regs defined by the locator  {0}", Locator), exception);
            }
            finally
            {
                // Runs in finally, so the arguments are built even after a caught exception. For
                // any other exception the object is still built, but the exception keeps
                // propagating.
                trimmerChangeArguments = new TrimmerChangeArguments(TrimmerDefinition, systemProdReg, Locator, utilities, changeProds)
                {
                    ReadOnlyProdRegs = readOnlyProdRegs,
                    InstrumentSelectionData = parameter.InstrumentSelection
                };

                // At most one of the two action properties is set, depending on the runtime type
                // of the action.
                switch (actionObj)
                {
                    case TrimmerAction action:
                        trimmerChangeArguments.TrimmerChangeAction = action;
                        break;
                    case MatrixTrimmerAction matrixTrimmerAction:
                        trimmerChangeArguments.MatrixTrimmerChangeAction = matrixTrimmerAction;
                        break;
                }
            }

            return trimmerChangeArguments;
        }

        /// <summary>
        /// Maak een kopie van trimmer parameter.
        /// </summary>
        /// <param name="original">Het origineel.</param>
        /// <returns>Het kopiëren.</returns>
        private static TrimmerParameter CopyTrimmerParameter(TrimmerParameter original)
        {
            // Copies each part that has a Copy method. Null ClientData, TemporaryData and
            // instrument sides stay null, but InstrumentSelection itself must not be null.
            return new TrimmerParameter
            {
                HISystemConfiguration = original.HISystemConfiguration.Copy(),
                AreProgramsLinked = original.AreProgramsLinked,
                ClientData = original.ClientData?.Copy(),
                IgnoreReadOnlyRules = original.IgnoreReadOnlyRules,
                InstrumentSelection = new Sideable<InstrumentSelectionData>()
                {
                    Left = original.InstrumentSelection.Left?.Copy(),
                    Right = original.InstrumentSelection.Right?.Copy(),
                },
                TemporaryData = original.TemporaryData?.Copy(),
            };
        }

        /// <summary>
        /// Haalt de locators op voor prod-regs die worden gebruikt voor validatie
        /// </summary>
        /// <returns>De locatoren ophalen</returns>
        private IEnumerable<HiProdRegsLocator> GetLocatorsForProdRegsForValidation()
        {
            // A trimmer without ProdRegForValidation yields an empty sequence.
            var prodRegs = TrimmerDefinition.Trimmer.ProdRegForValidation;
            if (prodRegs == null)
            {
                yield break;
            }

            // A snapshot of every existing locator, used to expand sideable definitions into the
            // concrete locators that actually exist.
            var allProdRegLocators = systemProdReg.ProdRegs().Select(item => item.Locator).ToArray();
            Sideable<InstrumentSelectionData> instrumentSelectionData = TrimmerDefinition.InstrumentSelectionData;
            foreach (var prodReg in prodRegs)
            {
                // A binaural definition becomes one System locator with no side and no program,
                // and is not checked against existing locators.
                if (prodReg.ProdRegsScope == ProdRegsScope.Binaural)
                {
                    yield return new HiProdRegsLocator(SystemPart.System, null, null, prodReg.Unit, prodReg.Name, prodReg.Optional);
                    continue;
                }

                if (prodReg.ProdRegsScope == ProdRegsScope.Sideable)
                {
                    // Each selected side gives a template locator, and the existing locators are
                    // narrowed by its scope and side and by the definition's unit and name. An
                    // empty unit or name, or "*", means no filter on that field. For example, with
                    // Unit "*", Name "Gain" and both sides selected, every existing locator named
                    // Gain with a matching scope on either side is yielded.
                    foreach (var item in GetSideableBinauralProdRegsLocators(prodReg, instrumentSelectionData))
                    {
                        var queryable = allProdRegLocators.AsEnumerable();

                        if (item.Scope is {} scope)
                        {
                            // The lambda parameter item shadows the outer template item, so this
                            // compares each existing locator against the captured scope value.
                            queryable = queryable.Where(item => item.Scope != null && item.Scope.Value.Equals(scope));
                        }

                        if(item.Side is {} side)
                        {
                            queryable = queryable.Where(item => item.Side != null && item.Side.Value.Equals(side));
                        }

                        // Unit and name come from the definition, not from the template.
                        if (!string.IsNullOrEmpty(prodReg.Unit) && !prodReg.Unit.Equals("*"))
                        {
                            queryable = queryable.Where(item => item.Unit.Equals(prodReg.Unit));
                        }
                        
                        if (!string.IsNullOrEmpty(prodReg.Name) && !prodReg.Name.Equals("*"))
                        {
                            queryable = queryable.Where(item => item.Name.Equals(prodReg.Name));
                        }

                        foreach (var prodRegLocator in queryable)
                        {
                            yield return prodRegLocator;
                        }
                    }
                }
                else if (prodReg.ProdRegsScope == ProdRegsScope.Program)
                {
                    
                    // A program-scoped definition becomes one locator per selected side and per
                    // program unit on that side whose ProgramId is Program1 to Program4. Unit and
                    // name are copied unchanged, even when they are "*".
                    foreach (var side in instrumentSelectionData.StrictSides())
                    {
                        var allUserPrograms = new[] { ProgramId.Program1, ProgramId.Program2, ProgramId.Program3, ProgramId.Program4 };
                        var actualPrograms = systemProdReg.HIProdRegs.Value(side).ProgramUnits.AsEnumerable().Where(x => allUserPrograms.Contains(x.ProgramId));
                        foreach (var program in actualPrograms)
                        {
                            yield return new HiProdRegsLocator(SystemPart.Programs, side, program.ProgramId, prodReg.Unit, prodReg.Name, prodReg.Optional);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Gives one Programs-part template per selected side, with the program left null. It
        /// serves only as the filter source for sideable definitions.
        /// </summary>
        private static IEnumerable<HiProdRegsLocator> GetSideableBinauralProdRegsLocators(ProdRegDefinition prodReg, Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            foreach (var side in instrumentSelectionData.StrictSides())
            {
                var locator = new HiProdRegsLocator(SystemPart.Programs, side, null, prodReg.Unit, prodReg.Name, prodReg.Optional);
                yield return locator;
            }
        }

        /// <summary>
        /// Creeert de validatie-argumenten
        /// </summary>
        /// <returns>De validatie-argumenten</returns>
        private TrimmerValidateArguments CreateTrimmerValidateArguments()
        {
            List<TrimmerLocator> locators = new List<TrimmerLocator>();
            // Both sets remove duplicate locators, so a prod reg reached through several trimmers
            // is selected once.
            HashSet<HiProdRegsLocator> prodRegsToLegalizeLocators = new HashSet<HiProdRegsLocator>();
            HashSet<HiProdRegsLocator> allProdRegsLocators = new HashSet<HiProdRegsLocator>();
            // A null TrimmersToValidate is treated as an empty list.
            foreach (var trimmerToValidate in TrimmerDefinition.Trimmer.TrimmersToValidate ?? Array.Empty<string>())
            {
                // Each trimmer name may expand into several locators, and they are all kept in
                // order.
                var trimmersWithoutRestrictions = config.GetTrimmerLocatorsWithoutRestrictions(trimmerToValidate, systemProdReg);
                locators.AddRange(trimmersWithoutRestrictions);
            }

            var trimmersToValidate = locators.ToArray();

            foreach (var item in GetLocatorsForProdRegsForValidation())
            {
                allProdRegsLocators.Add(item);
            }

            // Each trimmer to validate is resolved to its own definition, and its prod reg
            // locators are read from the current system prod regs.
            foreach (var actualTrimmerLocator in trimmersToValidate)
            {
                var trimmerToValidateDefinition = Config.GetTrimmerDefinition(actualTrimmerLocator);
                foreach (var prodRegLocator in trimmerToValidateDefinition.GetProdRegsLocators(actualTrimmerLocator, systemProdReg))
                {
                    // The clone has Optional set to true, and the same clone is stored in both
                    // sets, so every prod reg to legalize is also among the selected ones.
                    var currentProdRegLocator = prodRegLocator.CloneWithOptional(true);
                    prodRegsToLegalizeLocators.Add(currentProdRegLocator);
                    allProdRegsLocators.Add(currentProdRegLocator);
                }
            }

            // Reading TrimmerChangeArguments here creates the change arguments first if needed.
            // The plain action is preferred, and otherwise the matrix action is used, boxed to
            // object.
            var changeAction = (object)TrimmerChangeArguments.TrimmerChangeAction ?? TrimmerChangeArguments.MatrixTrimmerChangeAction;

            var trimmerValidateArguments =
                new TrimmerValidateArguments(ProdRegsUtil.SelectProdRegs(systemProdReg, allProdRegsLocators))
                {
                    ProdRegs = systemProdReg,
                    TrimmerDefinition = TrimmerDefinition,
                    ProdRegsToLegalize = prodRegsToLegalizeLocators.ToArray(),
                    ChangeAction = changeAction,
                    TrimmersToValidate = trimmersToValidate,
                    ClientData = TrimmerDefinition.ClientData,
                    InstrumentSelectionData = TrimmerDefinition.InstrumentSelectionData,
                    TemporaryData = temporaryData,
                };

            // Passed as a delegate, so the previous state is read only when the validation code
            // asks for it.
            trimmerValidateArguments.SetPreviousTrimmerValueProvider(GetPreviousTrimmerValue);

            return trimmerValidateArguments;
        }

        /// <summary>
        /// Builds the locator from the definition's system part scope, side, program slot, unit and
        /// name. Enum.Parse throws when SystemPartScope does not name a SystemPart member.
        /// </summary>
        private TrimmerLocator GetTrimmerLocatorForExecutingTrimmer()
        {
            var programSlot = TrimmerDefinition.ProgramSlot;

            var unit = TrimmerDefinition.Trimmer.TrimmerUnit;
            var trimmerName = TrimmerDefinition.Trimmer.TrimmerName;
            return new TrimmerLocator(
                (SystemPart)Enum.Parse(typeof(SystemPart), TrimmerDefinition.Trimmer.SystemPartScope),
                TrimmerDefinition.Side,
                programSlot, unit,
                trimmerName);
        }

        /// <summary>
        /// Verkrijgt de oude waarde van de huidige trimmer-locator.
        /// </summary>
        private TrimmerState GetPreviousTrimmerValue()
        {
            // The copied parameter gets the prod regs copied in the base constructor, so the state
            // reflects the values from before any change made to systemProdReg.
            try
            {
                var parameterCopy = CopyTrimmerParameter(parameter);
                parameterCopy.HISystemConfiguration = originalProdRegs;

                // Single throws unless the accessor returns exactly one state for the locator.
                return accessor.GetTrimmerStates(new[] { Locator }, config, parameterCopy).Single();
            }
            catch (Exception ex)
            {
                // On any failure, the copy keeps a copy of the current prod regs, so the current
                // state stands in for the previous one. An exception from this second call
                // propagates.
                var parameterCopy = CopyTrimmerParameter(parameter);

                Logging.Log().Warn(
                    "Can't get previous value of a trimmer. Will use current value as a previous.",
                    ex);

                return accessor.GetTrimmerStates(new[] { Locator }, config, parameterCopy).Single();
            }
        }

        /// <inheritdoc/>
        protected override TrimmerLocator CreateLocator() => actionObj switch
        {
            TrimmerAction trimmerAction => trimmerAction.Locator,
            MatrixTrimmerAction matrixTrimmerAction => matrixTrimmerAction.Locator,
            _ => null
        };

        /// <summary>
        /// The base constructor only wraps CreateLocator in a Lazy, so actionObj is already
        /// assigned before the Locator is first read.
        /// </summary>
        public ExecuteActionArguments(object action, IConfigurationFacade config, TrimmerParameter parameter, ILogging logging, ITrimmerStateAccessor accesor, GenericSystemData temporaryData, ITrimmerUtilities utilities)
            : base(config, parameter, logging, utilities)
        {
            this.temporaryData = temporaryData;
            accessor = accesor;
            actionObj = action;
            // Both lazies call instance methods that depend on the fields assigned just above.
            changeArguments = new Lazy<TrimmerChangeArguments>(CreateTrimmerChangeArguments);
            validateArguments = new Lazy<TrimmerValidateArguments>(CreateTrimmerValidateArguments);
        }

        /// <summary>
        /// De wijzig-argumenten
        /// </summary>
        public TrimmerChangeArguments TrimmerChangeArguments => changeArguments.Value;

        /// <summary>
        /// De validatie-argumenten
        /// </summary>
        public TrimmerValidateArguments TrimmerValidateArguments => validateArguments.Value;

        /// <summary>
        /// Creëert een nieuwe instantie van de ExecuteActionArguments-klasse waarbij de ontbrekende gegevens worden ingevuld met programmalinking-optie
        /// </summary>
        /// <param name="newLocator">De trimmer-locator die in de nieuwe argumenten moet worden gebruikt</param>
        /// <param name="linked">De lijst met gestrikte zijden die moeten worden gekoppeld</param>
        /// <param name="configurationFactory">De configuratiefabriek</param>
        /// <returns>De ExecuteActionArguments</returns>
        public ExecuteActionArguments GetExecuteActionArgumentsForProgramLinking(TrimmerLocator newLocator, StrictSide[] linked, IConfigurationFacadeFactory configurationFactory)
        {
            // Stays null when the action is neither a TrimmerAction nor a MatrixTrimmerAction.
            ExecuteActionArguments actionTrimmerArguments = null;
            // Sides missing from linked become null. Sides present are taken from the parameter as
            // they are, without Copy.
            var instrumentSelection = new Sideable<InstrumentSelectionData>
            {
                Left = linked.Contains(StrictSide.Left) ? parameter.InstrumentSelection.Value(StrictSide.Left) : null,
                Right = linked.Contains(StrictSide.Right) ? parameter.InstrumentSelection.Value(StrictSide.Right) : null
            };

            // Keeps the binaural units and only the prod regs of linked sides. For example, with
            // linked = [Left], Right is null and only left-side data is visible to the new
            // instance.
            var systemPartialProdRegs = new SystemProdRegs
            {
                BinauralUnits = parameter.HISystemConfiguration.BinauralUnits,
                HIProdRegs = new Sideable<HIProdRegs>
                {
                    Left = linked.Contains(StrictSide.Left) ? parameter.HISystemConfiguration.HIProdRegs.Value(StrictSide.Left) : null,
                    Right = linked.Contains(StrictSide.Right) ? parameter.HISystemConfiguration.HIProdRegs.Value(StrictSide.Right) : null
                }
            };
           
            // Reuses this instance's temporaryData instead of parameter.TemporaryData.
            var trimmerParameter = new TrimmerParameter()
            {
                AreProgramsLinked = parameter.AreProgramsLinked,
                ClientData = parameter.ClientData,
                IgnoreReadOnlyRules = parameter.IgnoreReadOnlyRules,
                TemporaryData = temporaryData,
                InstrumentSelection = instrumentSelection,
                HISystemConfiguration = systemPartialProdRegs
            };

            // The new action keeps the old value but points at newLocator. A configuration facade
            // is created from the reduced parameter, so its queries see only the linked sides.
            if (actionObj is TrimmerAction action)
            {
                actionTrimmerArguments = new ExecuteActionArguments(new TrimmerAction { Locator = newLocator, Value = action.Value },
                    configurationFactory.GetConfigurationFacade(trimmerParameter), trimmerParameter, Logging,
                    accessor, temporaryData, utilities);
            }
            else if (actionObj is MatrixTrimmerAction matrixAction)
            {
                // Every matrix field is carried over by reference except the locator, which is
                // replaced.
                actionTrimmerArguments = new ExecuteActionArguments(new MatrixTrimmerAction
                    {
                        Locator = newLocator,
                        CrossoverFrequencies = matrixAction.CrossoverFrequencies,
                        Frequencies = matrixAction.Frequencies,
                        Delta = matrixAction.Delta,
                        Levels = matrixAction.Levels
                    },
                    configurationFactory.GetConfigurationFacade(trimmerParameter),
                    trimmerParameter,
                    Logging,
                    accessor,
                    temporaryData, 
                    utilities);
            }

            return actionTrimmerArguments;
        }
    }
}
