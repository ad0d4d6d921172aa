/*
 * Outcome of applying a price point; Success is true only when Result has value 1, under any of
 * its aliases.
 */
namespace Galmeria.Phoenix.BusinessLogic.DemoFlex {
    public class PricePointAppliedResultData {
        public bool Success => Result == PackageRequestResult.Success;

        public PackageRequestResult Result { get; set; }

        public string InternalInstrumentModel { get; set; }
    }
}
