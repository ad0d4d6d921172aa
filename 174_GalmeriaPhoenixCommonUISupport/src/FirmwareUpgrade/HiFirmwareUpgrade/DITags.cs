/*
 * Holds a single string constant named DemoFlexTag.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{

    public static class DITags
    {
        public const string DemoFlexTag = "DemoFlex";
    }
}
