/*
 * Writes an image to the controller's flash one page at a time, starting at StartPage. For each
 * page it reads the page geometry from the device, erases the page, then writes the page's blocks
 * in order. Any failed device call, or a status of zero, is logged and ends the write with false.
 * nCrc is the running byte offset into the image, not a checksum.
 */
using System;

namespace Galmeria.Cosmos
{
    partial class EnlilFirmwareUpgrade
    {
        /// <summary>
        /// Writes the controller image to internal flash from StartPage on: each page is erased,
        /// then written block by block, the last block padded with 0xFF (erased flash).
        /// VerifyFlashMcu reads the same layout back. Writing reports the first part of the
        /// section, verifying the rest.
        /// </summary>
        private bool WriteFlashMcu(byte[] image, uint StartPage)
        {
            uint nCrc = 0;
            byte status;

            // The loop ends only once the offset reaches the image length; nBlock counts pages,
            // not blocks.
            for (uint nBlock = 0; nCrc < (uint)image.Length; nBlock++)
            {
                uint nPageSize;
                uint nPageCount;
                uint nBlockSize;

                uint nPage = StartPage + nBlock;
                if (!m_DeviceProtocol.FlashPageInfo(nPage, out nPageSize, out nPageCount, out nBlockSize))
                {
                    LogError("WriteFlashMcu.FlashPageInfo failed");
                    return false;
                }

                if (!m_DeviceProtocol.FlashErasePage(nPage, out status))
                {
                    LogError("WriteFlashMcu.FlashErasePage failed");
                    return false;
                }
                // A zero status means the device refused the erase, even though the call itself
                // returned true.
                if (status == 0)
                {
                    LogError("WriteFlashMcu.FlashErasePage status failed");
                    return false;
                }

                // Stops at the page's block count or at the end of the image, whichever comes
                // first, and then moves on to the next page.
                for (uint nPageBlock = 0; nCrc < (uint)image.Length && nPageBlock < nPageCount; nPageBlock++)
                {
                    byte[] blockBuffer = new byte[nBlockSize];
                    // Pre-filling with 0xFF makes the tail of a short final block look like erased
                    // flash; for example, with 300 bytes left and 256-byte blocks, the second
                    // block copies 44 bytes and the other 212 stay 0xFF.
                    for (int i = 0; i < blockBuffer.Length; i++)
                    {
                        blockBuffer[i] = 0xFF;
                    }
                    uint remaining = (uint)image.Length - nCrc;
                    Array.Copy(image, nCrc, blockBuffer, 0, nBlockSize < remaining ? nBlockSize : remaining);

                    if (!m_DeviceProtocol.FlashWrite(nPage, nPageBlock, blockBuffer, out status))
                    {
                        LogError("WriteFlashMcu.FlashWrite failed");
                        return false;
                    }
                    if (status == 0)
                    {
                        LogError("WriteFlashMcu.FlashWrite status failed");
                        return false;
                    }
                    nCrc += nBlockSize;
                }

                // The long cast keeps nCrc times the percentage from overflowing uint on large
                // images; half the image written reports half of the writing share.
                ReportSectionProgress((int)((100 - VERIFY_PERCENTAGE_MCU) * (long)nCrc / image.Length));
            }
            return true;
        }
    }
}
