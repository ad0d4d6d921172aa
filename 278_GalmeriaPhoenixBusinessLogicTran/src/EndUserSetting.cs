/*
 * Data holder that GetSharedEndUserSettings fills once per shared setting property, pairing a
 * ProdRegs unit, property and upper-cased type with the end-user setting's name and type.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    public sealed class EndUserSetting
    {
        public string ProdRegsUnitName { get; set; }
        public string ProdRegsPropertyName { get; set; }
        public string ProdRegsPropertyType { get; set; }
        public string EndUserSettingName { get; set; }
        public string EndUserSettingType { get; set; }
    }
}
