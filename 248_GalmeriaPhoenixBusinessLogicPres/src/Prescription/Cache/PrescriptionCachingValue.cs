/*
 * Holds the product registers stored for a cache key, and Copy deep-copies them through
 * ProdRegs.Copy().
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Cache
{    
    internal class PrescriptionCachingValue : IDeepCopy
    {
        public SystemProdRegs ProdRegs { get; }
        
        public PrescriptionCachingValue(SystemProdRegs prodRegs)
        {
            ProdRegs = prodRegs;
        }
        
        public object Copy() => new PrescriptionCachingValue(ProdRegs.Copy());
    }
}
