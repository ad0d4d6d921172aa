/*
 * Builds core dump images byte by byte and checks that the CoreDumpMetaDataParser from the host's
 * services reads their header and verifies its CRC and application type, and that the core dump
 * manager lists and reads a dump placed in the simulated instrument's NVRAM. Header computes the
 * CRC with the parser's own CalculateCrc32, so the tests using it rely on that method matching the
 * check the parser applies; one test uses a literal CRC to check it independently.
 */
using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.CoreDumpManager;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Managers.Tests;

public class CoreDumpTests
{
    /// <summary>
    /// An on-device core dump header (format 1.0) of a test application, followed by its CRC-32/BZIP2.
    /// </summary>
    private static byte[] Header(CoreDumpMetaDataParser parser, byte applicationType)
    {
        byte[] header =
        [
            0x8B, 0xAD, 0xF0, 0x0D, 1, 0, 43,
            0, 0, 0x12, 0x34, 0, 0, 0, 7, applicationType,
            0, 0, 0, 3, 2, 5, 1,
            0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 1, 0,
        ];
        // The CRC covers only the 39 header bytes and is appended most significant byte first,
        // followed by a trailing 0xAA.
        var crc = parser.CalculateCrc32(header);
        return [.. header, (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc, 0xAA];
    }

    [Fact]
    public void Core_dump_header_gives_the_application_and_package_that_wrote_it()
    {
        var parser = new Host().Services.GetRequiredService<CoreDumpMetaDataParser>();
        var dump = Header(parser, 0x01);

        var metaData = parser.ExtractMetaDataFromCoreDump(dump);

        Assert.True(parser.CoreDumpHasMetaData(dump));
        Assert.Equal((ApplicationType.Test, PackageType.ProductSoftwarePackage, new Version(2, 5, 1), 0x1234u, 256u),
            (metaData.ApplicationType, metaData.PackageUid, metaData.ReleasePackageVersion, metaData.GenericModelUid, metaData.EncodedCoreDumpDataLength));
    }

    [Fact]
    public void Core_dump_header_carrying_its_crc_32_bzip2_is_accepted()
    {
        var parser = new Host().Services.GetRequiredService<CoreDumpMetaDataParser>();
        // Same bytes as Header(parser, 0x01) but with the CRC written out, so the parser is
        // checked against a fixed value rather than its own computation.
        byte[] dump =
        [
            0x8B, 0xAD, 0xF0, 0x0D, 1, 0, 43,
            0, 0, 0x12, 0x34, 0, 0, 0, 7, 0x01,
            0, 0, 0, 3, 2, 5, 1,
            0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 1, 0,
            0xD8, 0xC1, 0x3D, 0xEB, 0xAA,
        ];

        var metaData = parser.ExtractMetaDataFromCoreDump(dump);

        Assert.Equal((ApplicationType.Test, 0xD8C13DEBu), (metaData.ApplicationType, metaData.HeaderCRC));
    }

    [Fact]
    public void Core_dump_header_with_a_wrong_crc_or_application_is_refused()
    {
        var parser = new Host().Services.GetRequiredService<CoreDumpMetaDataParser>();
        var corrupted = Header(parser, 0x00);
        // Flipping one bit of a byte the CRC covers makes the stored CRC stale, so extraction
        // fails with a CRC message.
        corrupted[10] ^= 0x01;

        Assert.Contains("CRC", Assert.Throws<InvalidOperationException>(() => parser.ExtractMetaDataFromCoreDump(corrupted)).Message);
        // This header carries a correct CRC, so the refusal comes from application type 0x05.
        Assert.Contains("application type", Assert.Throws<InvalidOperationException>(() => parser.ExtractMetaDataFromCoreDump(Header(parser, 0x05))).Message);
    }

    [Fact]
    public async Task Core_dumps_the_instrument_holds_are_listed_and_read()
    {
        var host = new Host();
        var parser = host.Services.GetRequiredService<CoreDumpMetaDataParser>();
        byte[] dump = [.. Header(parser, 0x01), .. Enumerable.Range(0, 20).Select(i => (byte)i)];
        // Dump 1 (the latest; 0 is held as well) in NVRAM file 12, the directory in the runtime NVRAM file.
        int address = 12 * host.Device.NvramFileSize;
        host.Device.WriteNvramFile(12, 0, dump);
        // The entry holds the dump length in one byte and the address in two bytes, high first;
        // the dump is 44 header bytes plus 20 data bytes, 64 in all, which fits the length byte.
        host.Device.WriteNvramFile(InstrumentModel.RuntimeNvramFile, 24, [1, 0b11, 0, (byte)dump.Length, 0, 0, (byte)(address >> 8), (byte)address]);
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var coreDumpManager = host.Get<ICoreDumpManager>();

        var info = await coreDumpManager.GetCoreDumpInfoAsync("session", port);
        var read = Assert.Single(await coreDumpManager.GetCoreDumpDataAsync("session", port, 1));

        Assert.Equal([0, 1], info.CoreDumpIds);
        // The whole image, header included, is returned unchanged.
        Assert.Equal(dump, read.Data);
    }
}
