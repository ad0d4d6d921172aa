/*
 * Names a transformation scope with its type and scope name, and resolves typed values by
 * LookupKey.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine
{
    internal interface ITransformationScope
    {
        string Name { get; set; }
        string ScopeType { get; set; }
        string ScopeName { get; set; }
        T Lookup<T>(LookupKey key);
    }
}
