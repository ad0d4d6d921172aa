/*
 * Maps the "Config" register of the "LoggingAndLearning" group between "Off"/"Logging" and the
 * trimmer values "Disable"/"Enable". Switching to "Logging" also writes a new "SessionId": the
 * seconds elapsed between a fixed reference date and the provider's current UTC time. Switching to
 * "Off" leaves the session id at its last value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class DataLoggingOnOffTransformation : ITrimmerTransformation, ILoggable
    {
        private readonly IDateTimeProvider dateTimeProvider;
        public ILogging Logging { get; private set; }
        /// <summary>
        /// A one-to-one table that reading looks up by key and writing looks up by value.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> ProdRegsToTrimmer = new Dictionary<string, string>
        {
            { "Off", "Disable" },
            { "Logging", "Enable" },
        };

		#region Implementation of ITrimmerTransformation

        [ImportingConstructor]
        public DataLoggingOnOffTransformation(
            IDateTimeProvider dateTimeProvider,
            [Instance(IsOptional = true)] ILogging<DataLoggingOnOffTransformation> logging = null)
        {
            this.dateTimeProvider = dateTimeProvider;

            this.Logging = logging;
        }

        public string Name => "DataLoggingOnOffTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            StringProdRegs dataLoggingOnOff = arguments.GetProdReg<StringProdRegs>("Config", "LoggingAndLearning");
            // A register value missing from the table makes the indexer throw
            // KeyNotFoundException.
            return arguments.CreateDefaultStringTrimmer(ProdRegsToTrimmer[dataLoggingOnOff.Value]);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            StringProdRegs dataLoggingOnOff = arguments.GetProdReg<StringProdRegs>("Config", "LoggingAndLearning");
            var expectedValue = TranslateFromTrimmerToProdRegs(arguments.TrimmerChangeAction.Value);
            // Returning here means an already-logging device keeps its session id rather than
            // getting a new one.
            if(dataLoggingOnOff.Value.Equals(expectedValue))
            {
                return false;
            }
            dataLoggingOnOff.Value = expectedValue;
            if (expectedValue == "Logging")
            {
                // TotalSeconds is a fractional double, so a provider time exactly one day after
                // the reference gives 86400.
                var newSessionId = (dateTimeProvider.UtcNow - new DateTime(2015, 1, 1)).TotalSeconds;
                DoubleProdRegs dataLoggerSessionId = arguments.GetProdReg<DoubleProdRegs>("SessionId", "LoggingAndLearning");
                dataLoggerSessionId.Value = newSessionId;
            }

            return true;
        }

        private static string TranslateFromTrimmerToProdRegs(string value)
        {
            // Single throws when the trimmer value is not in the table, so only "Disable" and
            // "Enable" can be written.
            return ProdRegsToTrimmer.Single(item => item.Value.Equals(value)).Key;
        }

        #endregion
    }
}
