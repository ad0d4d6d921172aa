/*
 * Tests the Metax memory map and physical blocks. A variable defined in the XML map is converted
 * between its converted value, its primitive value and bytes in a located memory block. Two more
 * tests check that locator kinds compare unequal and how a block with partly invalid cells lays
 * out masks and data for writing.
 */
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace DeviceLayer.Protocols.Tests;

public class MetaxMemoryMapTests
{
    /// <summary>
    /// s16 is a 16-bit two's complement, big-endian value. The half converter gives conv = prim/2
    /// and prim = conv*2. The variable sits at address 16 in RAM reached over route 0102.
    /// </summary>
    private const string MemoryMap = """
        <memoryMap name="test" version="1.0">
          <pools>
            <pool name="p">
              <varInfos>
                <varInfo name="s16">
                  <primitive wl="16" iwl="16" ewl="0" sign="tc" />
                  <storage endian="big" />
                </varInfo>
              </varInfos>
              <convInfos>
                <convInfo name="half">
                  <converter prim2conv="x/2" conv2prim="x*2" />
                </convInfo>
              </convInfos>
              <locInfos>
                <locInfo name="ram">
                  <locator kind="ram" connectionPort="#audsp_pif_fw" offset="0" route="0102" />
                </locInfo>
              </locInfos>
            </pool>
          </pools>
          <views>
            <view name="fit">
              <variables>
                <variable name="gain" kind="primitive" varInfo="#p.s16" convInfo="#p.half" locInfo="#p.ram" address="16" extent="16" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
          </views>
        </memoryMap>
        """;

    [Fact]
    public void Memory_map_variable_encodes_to_and_decodes_from_instrument_memory()
    {
        var container = new MemoryMapManager(XDocument.Parse(MemoryMap)).CreateMemoryMapContainer();
        var gain = container.SelectVariable("fit.gain");

        // -3.5 becomes primitive -7, which encodes big-endian as 0xFFF9.
        gain.SetConvValue(-3.5);
        var physical = gain.TransferLogicalToPhysical(true);

        var block = physical.Single();
        // A ram locator on this connection port is reported as LocatorType.NoC.
        Assert.Equal(LocatorType.NoC, block.Locator.Kind);
        Assert.Equal(new byte[] { 0xFF, 0xF9 }, block.Cells.Select(c => c.Value).ToArray());

        // Changing the low byte gives 0xFF0A, which is -246 in two's complement; halved, that is
        // -123.
        block.Cells[1].Value = 0x0A;
        gain.TransferPhysicalToLogical(physical);

        Assert.Equal(-246, gain.ToPrimValue());
        Assert.Equal(-123, gain.ToConvValue());
    }

    [Fact]
    public void Core_dump_metadata_content_locator_is_not_a_core_dump_meta_locator()
    {
        Locator metaData = new CoreDumpMetaDataLocator { CoreDumpMetaDataKey = 1 };
        Locator meta = new CoreDumpMetaLocator { CoreDumpMetaKey = 1 };

        Assert.Equal(LocatorType.CoreDumpMetaData, metaData.Kind);
        // Both locators use key 1, but their kinds differ, so they are not equal.
        Assert.False(metaData == meta);
    }

    [Fact]
    public void Word_block_with_invalid_cells_interleaves_a_short_last_group_of_masks_and_data()
    {
        var block = new PhysicalMemoryBlock(new Locator(), 0, 6, 4);
        block.InitializeDataBuffer(new byte[] { 1, 2, 3, 4, 5, 6 }, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x0F });

        // Writing from offset 0 for 6 bytes with group size 4 gives up to four mask bytes followed
        // by their four data bytes. The last group holds only two: masks FF 0F, then data 5 and 6.
        Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 1, 2, 3, 4, 0xFF, 0x0F, 5, 6 }, block.GetWriteData(0, 6, 4));
    }
}
