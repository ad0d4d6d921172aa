/*
 * Holds any string trimmer's value in memory, keyed by side, program slot and trimmer name. The
 * first read of a key seeds it with the definition's first possible value. Writes overwrite the
 * entry and always report success.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class DummyStringTransformation : ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        /// <summary>
        /// A ConcurrentDictionary, so concurrent reads and writes on the shared singleton do not
        /// corrupt the map.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> dummyTrimmerValues = new ConcurrentDictionary<string, string>();
        
        [ImportingConstructor]
        public DummyStringTransformation([Instance(IsOptional = true)] ILogging<DummyStringTransformation> logging = null)
        {
            this.Logging = logging;
        }

        #region Implementation of ITrimmerTransformation

        public string Name => "DummyStringTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.Dummy;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            string key = GetKey(arguments.TrimmerDefinition);

            // The default is computed on every call, even when the key exists, and First throws if
            // the definition lists no possible values.
            return arguments.CreateDefaultStringTrimmer(dummyTrimmerValues.GetOrAdd(
                key,
                arguments.TrimmerDefinition.StringConfig.PossibleValues.First()));
        }

        private static string GetKey(TrimmerDefinition trimmerDefinition)
        {
            return String.Format(CultureInfo.InvariantCulture,
                "{0}.{1}.{2}",
                trimmerDefinition.Side,
                trimmerDefinition.ProgramSlot,
                trimmerDefinition.Trimmer.TrimmerName);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            string key = GetKey(arguments.TrimmerDefinition);
            
            // Stores the requested value without checking it against the definition's possible
            // values.
            dummyTrimmerValues.AddOrUpdate(
                key,
                arguments.TrimmerChangeAction.Value,
                (k, v) => arguments.TrimmerChangeAction.Value);

            return true;
        }
        #endregion
    }
}
