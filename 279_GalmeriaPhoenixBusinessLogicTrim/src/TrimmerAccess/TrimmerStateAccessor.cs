/*
 * Resolves trimmer states for a batch of locators. The first overload gets a configuration facade
 * from the factory and calls the second, which walks the locators in order. It skips sides missing
 * from the instrument selection and restricted trimmers, adds a placeholder for empty ones, and
 * otherwise finds the named transformation and runs it. ExecuteTransformation validates the
 * arguments, calls GetTrimmer, stamps the locator and ORs in the read-only rules on whichever
 * string or matrix value is present. Failures of the filtered exception types are logged and that
 * locator is dropped, so the result can be shorter than the locator array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ExecuteAccessArguments;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerAccess
{
    [Export(typeof(ITrimmerStateAccessor), IsSingleton = true)]
    internal class TrimmerStateAccessor : ILoggable, ITrimmerStateAccessor
    {
        private readonly IConfigurationFacadeFactory configurationFacadeFactory;

        private readonly ITrimmerUtilities utilities;

        /// <summary>
        /// Lazy entries: FindTransformation reads Value on each entry in turn until a name matches,
        /// which creates every instance it passes over.
        /// </summary>
        private readonly Lazy<ITrimmerTransformation>[] transformations;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public TrimmerStateAccessor(
            IConfigurationFacadeFactory configurationFacadeFactory,
            ITrimmerUtilities utilities,
            Lazy<ITrimmerTransformation>[] transformations,
            [Instance(IsOptional = true)] ILogging<TrimmerStateAccessor> logging = null)
        {
            Logging = logging;

            this.configurationFacadeFactory = configurationFacadeFactory;

            this.utilities = utilities;

            this.transformations = transformations;
        }

        public IEnumerable<TrimmerState> GetTrimmerStates(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator)
        {
            var config = configurationFacadeFactory.GetConfigurationFacade(trimmerParameter);

            return GetTrimmerStates(trimmerLocator, config, trimmerParameter);
        }

        public IEnumerable<TrimmerState> GetTrimmerStates(TrimmerLocator[] trimmerLocator, IConfigurationFacade config, TrimmerParameter parameter)
        {
            var result = new List<TrimmerState>();

            using (var sensor = this.Log().CreatePerformanceSensor("TrimmerEngine:Get"))
            {
                foreach (var loc in trimmerLocator)
                {
                    // Locators without a side are never skipped here; only a side absent from the
                    // instrument selection is.
                    if (loc.Side.HasValue && !parameter.InstrumentSelection.HasSide(loc.Side.Value))
                    {
                        this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "We could not retrieve prod regs defined by the locator  {0}", loc));
                        continue;
                    }

                    // Built outside the try, so an exception from this constructor is not caught
                    // by the handler below.
                    var arguments = new TrimmerAccessArguments(config, parameter, this.Logging, loc, utilities);
                    ITrimmerTransformation transformation;
                    try
                    {
                        var trimmerDefinition = config.GetTrimmerDefinition(loc);

                        // A restricted trimmer yields no state at all, while an empty one below
                        // still yields a placeholder state.
                        if (config.RestrictionApplicable(trimmerDefinition, arguments.RestrictionArguments))
                        {
                            continue;
                        }

                        if (config.IsEmpty(trimmerDefinition, arguments.RestrictionArguments))
                        {
                            var state = arguments.TrimmerGetArguments.CreateEmptyTrimmer();
                            result.Add(state);
                            continue;
                        }

                        // First throws InvalidOperationException when no transformation has this
                        // name, and the catch below logs that as wrong configuration.
                        transformation = this.FindTransformation(trimmerDefinition.Trimmer.Transformation);
                        sensor.Step("Success\\" + loc);
                    }
                    catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is NullReferenceException)
                    {
                        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Wrong configuration for a given hi element locator {0}", loc), ex);
                        sensor.Step("Failure\\" + loc);

                        continue;
                    }

                    // Runs outside the try because ExecuteTransformation catches and logs its own
                    // failures.
                    var states = this.ExecuteTransformation(config, loc, arguments, transformation);
                    result.AddRange(states);
                }
            }

            return result;
        }

        private IEnumerable<TrimmerState> ExecuteTransformation(IConfigurationFacade config, TrimmerLocator locator, TrimmerAccessArguments arguments, ITrimmerTransformation transformation)
        {
            var returnStates = new List<TrimmerState>();

            // Declared outside the try so finally can dispose it; it stays null if a failure comes
            // before it is created.
            IPerformanceSensor sensor = null;
            try
            {
                var transformationArguments = arguments.TrimmerGetArguments;
                sensor = this.Log().CreatePerformanceSensor("TrimmerEngineImplementation", "GetTrimmerStates:" + locator.Name);
                // A ProdRegsBased transformation runs only when the accessible or the read-only
                // prod regs are non-empty, and Dummy always runs. Any other case logs an error and
                // yields no state, for example ProdRegsBased with both collections null or empty.
                if ((transformation.TransformationType == TrimmerTransformationType.ProdRegsBased
                     && ((transformationArguments.AccessibleProdRegs != null && transformationArguments.AccessibleProdRegs.Count > 0)
                         || (transformationArguments.ReadOnlyProdRegs != null && transformationArguments.ReadOnlyProdRegs.Count > 0)))
                    || (transformation.TransformationType == TrimmerTransformationType.Dummy))
                {
                    string errorMessage;

                    if (transformationArguments.IsValid(out errorMessage) == false)
                    {
                        // Turned into InvalidOperationException so the catch below logs it and the
                        // locator yields no state.
                        throw new InvalidOperationException(errorMessage);
                    }

                    var state = transformation.GetTrimmer(transformationArguments);
                    var readOnlys = config.GetReadOnlyTrimmerRules();

                    if (state.TrimmerValue != null)
                    {
                        state.TrimmerValue.Locator = locator.Clone();
                        // The |= can only raise the read-only flag: the value is read-only if the
                        // transformation, the read-only rules or the configuration says so.
                        state.TrimmerValue.IsReadOnly |= readOnlys.IsReadOnly(locator, transformationArguments.TrimmerDefinition) || config.IsReadOnly(arguments.TrimmerDefinition, arguments.RestrictionArguments);
                    }

                    if (state.MatrixTrimmerValue != null)
                    {
                        state.MatrixTrimmerValue.Locator = locator.Clone();
                        state.MatrixTrimmerValue.IsReadOnly |= readOnlys.IsReadOnly(locator, transformationArguments.TrimmerDefinition) || config.IsReadOnly(arguments.TrimmerDefinition, arguments.RestrictionArguments);
                    }

                    returnStates.Add(state);
                }
                else
                {
                    this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Could not retrieve trimmer value for locator {0}", locator.ToString()));
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Transformation failed for locator {0}", locator), ex);
            }
            finally
            {
                if (sensor != null)
                {
                    sensor.Dispose();
                }
            }

            return returnStates;
        }

        private ITrimmerTransformation FindTransformation(string transformationName)
        {
            // Entries whose Value is null are passed over, names compare with ordinal string
            // equality, and a miss throws InvalidOperationException from First.
            return this.transformations.First(lazy => lazy.Value != null && lazy.Value.Name == transformationName).Value;
        }
    }
}
