/*
 * Wraps the injected BinauralStringProdRegsTransformation and gates it on the read-only
 * BinauralMasterControl prod reg. When the master value is "Disable", the read shows an empty,
 * read-only value and the write changes nothing; otherwise both calls pass straight through. The
 * master value is read again on every call, with nothing cached between GetTrimmer and Execute.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export("BinauralMasterSwitchDependantTransformation", new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class BinauralMasterSwitchDependantTransformation : ITrimmerTransformation
    {
        private readonly ITrimmerTransformation binauralStringProdRegsTransformation;

        private const string MasterName = "BinauralMasterControl";

        [ImportingConstructor]
        public BinauralMasterSwitchDependantTransformation([Instance("BinauralStringProdRegsTransformation")]ITrimmerTransformation binauralStringProdRegsTransformation)
        {
            this.binauralStringProdRegsTransformation = binauralStringProdRegsTransformation;
        }

        public string Name
        {
            get { return "BinauralMasterSwitchDependantTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            string enabled = arguments.ReadOnlyProdRegs.GetProdRegs<StringProdRegs>(MasterName).GetUniqueValue();

            // The wrapped trimmer is always built first, and when the master is disabled only its
            // value and read-only flag are overridden.
            TrimmerState state = this.binauralStringProdRegsTransformation.GetTrimmer(arguments);

            if (enabled.Equals("Disable"))
            {
                // An empty value with read-only set keeps a disabled setting from showing or
                // accepting a stale side value.
                state.TrimmerValue.Value = string.Empty;
                state.TrimmerValue.IsReadOnly = true;
            }

            return state;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            string enabled = arguments.ReadOnlyProdRegs.GetProdRegs<StringProdRegs>(MasterName).GetUniqueValue();

            // Execute checks before delegating, so the wrapped transformation never runs while the
            // master is "Disable" and false reports that nothing changed.
            if (enabled.Equals("Disable"))
            {
                return false;
            }

            return this.binauralStringProdRegsTransformation.Execute(arguments);
        }
    }
}
