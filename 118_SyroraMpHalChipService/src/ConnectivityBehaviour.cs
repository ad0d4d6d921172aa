using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.ChipService;

/// <summary>
///  This is a base class for connectivity behaviours 
/// </summary>
internal abstract class ConnectivityBehaviour
{
    /// <summary>
    /// The field on the chip is 16 bytes of update id followed by a 2-byte CRC.
    /// </summary>
    private const int UpdateIdLengthOnChip = 18;

    /// <summary>
    /// Read the update id of the connected device. 
    /// Overridden by derived class.
    /// </summary>
    internal abstract Task<Guid> ReadUpdateIdAsync();

    /// <summary>
    /// This is a standard method which is used in both implementation of connectivity behaviours
    /// </summary>
    /// <param name="executionContextGeneral"> execution context is required because it contains low level API's </param>
    protected static async Task<Guid> ReadUpdateIdAndVerifyCrcAsync(IExecutionContextGeneral executionContextGeneral)
    {
        // Read the whole update_id field from the chip because of this we will get both the update id and the CRC in the output
        var readPhysicalMemory = new PhysicalMemoryCollection();
        // One block of 18 bytes read from NVM starting at address 0.
        var block = new PhysicalMemoryBlock(new Locator { Kind = LocatorType.NVM }, 0, UpdateIdLengthOnChip, 1);
        block.InitializeDataBuffer();
        readPhysicalMemory.AddBlock(block);

        await executionContextGeneral.ReadRawAsync(readPhysicalMemory).ConfigureAwait(continueOnCapturedContext: false);

        var memoryBlock = readPhysicalMemory.Single();

        // Getting the values of Update ID stored in a 16 byte array, getting value of CRC in a 2 byte array
        var updateId = new byte[16];
        for (var i = 0; i < updateId.Length; i++)
        {
            updateId[i] = memoryBlock.Cells[i].Value;
        }

        var crc = new byte[2];
        for (var i = 0; i < crc.Length; i++)
        {
            // The CRC sits at offsets 16 and 17, right after the update id.
            crc[i] = memoryBlock.Cells[i + UpdateIdLengthOnChip - 2].Value;
        }

        // Compare the chip CRC with calculated CRC
        var crcOfUpdateId = CrcCalculator.CalculateCrc16(updateId);
        // The computed CRC is laid out high byte first, e.g. 0x1234 becomes {0x12, 0x34}, to match
        // the order on the chip.
        var byteReadCrc = new byte[] { (byte)(crcOfUpdateId >> 8), (byte)(crcOfUpdateId & 0xFF) };

        var isMatchingCrc = crc.SequenceEqual(byteReadCrc);
        // Guid.Empty is returned on a CRC mismatch, so callers cannot tell it apart from an update
        // id of all zeros.
        return !isMatchingCrc
            ? Guid.Empty
            : new Guid(updateId);
    }
}
