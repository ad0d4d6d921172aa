using System.Collections;
using System.Text;
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class ProgramInfoCommandData
{
    /// <summary>
    /// Layout: category byte, label length byte, label bytes, then a flags byte right after the
    /// label.
    /// </summary>
    public static ProgramInfo FromCharacteristicData(byte[] rawProgramInfo, int programId, int version)
    {
        var category = (ProgramCategory)rawProgramInfo[0];

        // For whatever reason the label is also not null terminated so we have to read from the byte arrays
        var labelLength = rawProgramInfo[1];
        var label = Encoding.UTF8.GetString(rawProgramInfo, 2, labelLength);

        // The flags byte sits at labelLength + 2. For example, a 5-byte label puts the flags at
        // index 7.
        var programFlags = new BitArray(new[] { rawProgramInfo[labelLength + 2] });
        // Bit 0 of the flags byte is tinnitus and bit 1 is boostable, since BitArray reads the
        // least significant bit first.
        var tinnitus = programFlags[0];
        var boostable = programFlags[1];

        return new ProgramInfo
        {
            Id = programId,
            Label = label,
            Boostable = boostable,
            Tinnitus = tinnitus,
            Category = category,
            Version = version,
        };
    }
}
