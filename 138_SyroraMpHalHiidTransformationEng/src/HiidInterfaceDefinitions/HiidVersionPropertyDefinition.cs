namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;

internal class HiidVersionPropertyDefinition : HiidPropertyDefinition
{
    public override object FromJson(JsonProperty token)
    {
        // The first dimension sets how many fields are read: 1 gives Major.0, 2 gives Major.Minor,
        // and 3 stores the JSON Revision in the third Version component, which is Build; an empty
        // Dimensions array throws IndexOutOfRangeException.
        switch (this.Dimensions[0])
        {
            case 1:
                return new Version(token.Value.GetProperty("Major").GetInt32(), 0);
            case 2:
                return new Version(token.Value.GetProperty("Major").GetInt32(), token.Value.GetProperty("Minor").GetInt32());
            case 3:
                return new Version(token.Value.GetProperty("Major").GetInt32(), token.Value.GetProperty("Minor").GetInt32(), token.Value.GetProperty("Revision").GetInt32());
            default:
                throw new InvalidOperationException("Dimension is out of range");
        }
    }

    protected override object ConvertToChipRegisterValue(object chipValue)
    {
        // A scalar double is rounded to Int32; anything else must be a double[] and is truncated
        // element by element.
        if (chipValue is double)
        {
            return Convert.ToInt32(chipValue, CultureInfo.InvariantCulture);
        }

        return ((double[])chipValue).Select(value => (int)value).ToArray();
    }
}
