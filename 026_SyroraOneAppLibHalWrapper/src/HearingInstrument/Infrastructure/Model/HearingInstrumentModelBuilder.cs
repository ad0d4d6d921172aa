/*
 * Assembles a display model string from identification data and an optional style name by
 * appending parts to one StringBuilder. Each With method appends and returns the same builder, so
 * calls chain, the order of the calls is the order of the parts, and ToString trims the trailing
 * space. WithMarketingStyle chooses the path: a non-blank style name is shown verbatim; otherwise
 * the audiological style is mapped to a display name and followed by telecoil and rechargeable
 * markers for mini styles or by a power indication for BTE. Text accumulates, so calling a method
 * twice appends its part twice.
 */
using System.Text;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Conversion;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Model;

public sealed class HearingInstrumentModelBuilder
{
    private IIdentificationData _hiIdData;
    private string _styleName;
    private readonly StringBuilder _stringBuilder;
    private readonly IReadOnlyDictionary<string, string> _audiologicalStyleMap;
    private readonly IReadOnlyCollection<BtePowerIndicationMapping> _btePowerIndicationMap;

    public HearingInstrumentModelBuilder(IIdentificationData hiIdData, string styleName)
    {
        _hiIdData = hiIdData;
        _styleName = styleName;
        _stringBuilder = new StringBuilder();
        // Lookup ignores case, so "minibte" becomes "miniBTE", and several styles share one
        // display name. An unmapped style appends only a space in WithAudiologicalStyle.
        _audiologicalStyleMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "BTE", "BTE" },
            { "MiniBTE", "miniBTE" },
            { "NanoBTE", "nanoBTE" },
            { "CIC", "CIC" },
            { "IIC", "IIC" },
            { "ITC", "ITC" },
            { "ITE", "ITE" },
            { "RITE", "RITE" },
            { "MiniRITE", "miniRITE" },
            { "NanoRITE", "nanoRITE" },
            { "BCIMini", "Mini" },
            { "BCXMini", "Mini" },
            { "BCX", "Super Power" },
            { "EIE_CIC", "nxtCIC" }
        };
        // Each row pairs a hardware platform configuration number with a brand group and the text
        // to append. WithBtePowerIndication takes the first matching row in list order, and the
        // first row's empty text means that pair shows no indication.
        _btePowerIndicationMap = new List<BtePowerIndicationMapping>
        {
            BtePowerIndicationMapping.ForBelmerexBelmerexOemKindPrirarex(4287u, string.Empty),
            BtePowerIndicationMapping.ForBelverioSonic(4287u, "85"),
            BtePowerIndicationMapping.ForBelmerexBelmerexOemKindPrirarex(1846u, "PP"),
            BtePowerIndicationMapping.ForBelverioSonic(1846u, "105"),
            BtePowerIndicationMapping.ForAll(3958u, "SP"),
            BtePowerIndicationMapping.ForAll(3959u, "UP")
        };
    }

    public HearingInstrumentModelBuilder WithModel()
    {
        // A null ModelNumberString concatenates as empty, leaving just the separating space.
        _ = _stringBuilder
            .Append(_hiIdData.ModelNumberString + " ");
        return this;
    }

    public HearingInstrumentModelBuilder WithMarketingStyle()
    {
        // A non-blank style name skips the audiological style entirely. For example, with a blank
        // name, "MiniRITE" gives "miniRITE" plus markers, "BTE" gives "BTE" plus a power
        // indication, and "ITE" gives "ITE" alone.
        return !string.IsNullOrWhiteSpace(_styleName)
            ? WithGenSevenStyleName(_styleName)
            : _hiIdData.AudiologicalStyle switch
            {
                var style when IsMiniStyle(style) => WithAudiologicalStyle()
                    .WithTelecoilAndRechargeable(),
                var style when IsBteStyle(style) => WithAudiologicalStyle()
                    .WithBtePowerIndication(),
                _ => WithAudiologicalStyle()
            };
    }

    public HearingInstrumentModelBuilder WithGenSevenStyleName(string styleName)
    {
        _ = _stringBuilder.Append(styleName);
        return this;
    }

    public HearingInstrumentModelBuilder WithAudiologicalStyle()
    {
        var audiologicalStyle = _audiologicalStyleMap.GetValueOrDefault(
            _hiIdData.AudiologicalStyle,
            string.Empty);
        _ = _stringBuilder.Append(audiologicalStyle + " ");
        return this;
    }

    public HearingInstrumentModelBuilder WithTelecoilAndRechargeable()
    {
        var hasTelecoil = _hiIdData.Telecoil == HalInstrumentData.TelecoilCapability;
        var isRechargeable = _hiIdData.IsRechargeable();

        // The brand check runs only for rechargeable devices, so for other brands both the
        // telecoil and the rechargeable markers can appear.
        if (isRechargeable
            && BrandsForFormatting.BelmerexBelmerexOemKind.Contains(_hiIdData.InternalInstrumentBrand))
        {
            // Pretend that there is no telecoil when rechargeable for this brand.
            hasTelecoil = false;
        }

        _ = _stringBuilder
            .AppendIf("T ", hasTelecoil)
            .AppendIf("R ", isRechargeable);
        return this;
    }

    public HearingInstrumentModelBuilder WithBtePowerIndication()
    {
        // A row must match both the configuration and the brand. For example, configuration 1846
        // with a brand found only in BrandsForFormatting.BelverioSonic skips the PP row and gives
        // "105". No match appends nothing.
        var btePowerIndicationString = _btePowerIndicationMap
            .Where(x => _hiIdData.HardwarePlatformConfiguration == x.HardwarePlatformConfiguration)
            .Where(x => x.Brands.Contains(_hiIdData.InternalInstrumentBrand))
            .Select(x => x.BtePowerIndication)
            .FirstOrDefault() ?? string.Empty;
        _ = _stringBuilder.Append(btePowerIndicationString);
        return this;
    }

    public string ToString()
    {
        // Trim removes the space left after the last appended part.
        return _stringBuilder.ToString().Trim();
    }

    private static bool IsBteStyle(string style)
    {
        return style.Equals(HalInstrumentData.BteStyle, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsMiniStyle(string style)
    {
        return HalInstrumentData.MiniStyles.Any(s => style.Equals(s, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// One row of the power indication table. Brands is checked with Contains on every lookup, and
    /// the combined group built by the first factory is a lazy Concat of two brand groups.
    /// </summary>
    private sealed class BtePowerIndicationMapping
    {
        private BtePowerIndicationMapping(uint hardwarePlatformConfiguration, IEnumerable<uint> brands, string btePowerIndication)
        {
            HardwarePlatformConfiguration = hardwarePlatformConfiguration;
            Brands = brands;
            BtePowerIndication = btePowerIndication;
        }

        public static BtePowerIndicationMapping ForBelmerexBelmerexOemKindPrirarex(uint hardwarePlatformConfiguration, string btePowerIndication)
        {
            return new BtePowerIndicationMapping(
                hardwarePlatformConfiguration,
                BrandsForFormatting.BelmerexBelmerexOemKind
                    .Concat(BrandsForFormatting.Prirarex),
                btePowerIndication);
        }

        public static BtePowerIndicationMapping ForBelverioSonic(uint hardwarePlatformConfiguration, string btePowerIndication)
        {
            return new BtePowerIndicationMapping(
                hardwarePlatformConfiguration,
                BrandsForFormatting.BelverioSonic,
                btePowerIndication);
        }

        public static BtePowerIndicationMapping ForAll(uint hardwarePlatformConfiguration, string btePowerIndication)
        {
            return new BtePowerIndicationMapping(
                hardwarePlatformConfiguration,
                BrandsForFormatting.All,
                btePowerIndication);
        }

        public uint HardwarePlatformConfiguration { get; }

        public IEnumerable<uint> Brands { get; }

        public string BtePowerIndication { get; }
    }
}
