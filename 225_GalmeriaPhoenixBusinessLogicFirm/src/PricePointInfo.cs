/*
 * Plain data pair of an internal instrument model and a generic model number.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    public class PricePointInfo
    {
        public int InternalInstrumentModel { get; set; }

        public int GenericModel { get; set; }
    }
}
