namespace Syrora.MpHal.ProdRegsTransformationEngine
{
    /// <summary>
    /// Key of a value looked up in an <see cref="ITransformationScope"/>.
    /// </summary>
    internal readonly record struct LookupKey(string Name);
}
