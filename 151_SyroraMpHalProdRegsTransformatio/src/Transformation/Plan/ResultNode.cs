/*
 * Plain data pairing an effect name with a value string, with no behaviour of its own.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class ResultNode
    {
        public string EffectName { get; }

        public string Value { get; }

        public ResultNode(string effectName, string value)
        {
            this.EffectName = effectName;
            this.Value = value;
        }
    }
}
