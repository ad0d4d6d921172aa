using System;

namespace Galmeria.Cosmos
{
    partial class LeylineFirmwareUpgrade
    {
        /// <summary>
        /// Writes the controller image to internal flash from StartPage on, in the layout
        /// VerifyFlashMcu reads back: each page is erased, then written segment by segment
        /// (SegmentSize bytes each, SegmentCount per page), the last one padded with 0xFF.
        /// Writing reports the first part of the section, verifying the rest.
        /// </summary>
        private bool WriteFlashMcu(byte[] image, uint StartPage)
        {
            uint iBytesDone = 0;
            uint iPhysicalPage = StartPage;
            byte status;

            while (iBytesDone < image.Length)
            {
                uint iFlashPageStart, iFlashPageSize, iFlashPageSpace;
                if (!m_DeviceProtocol.FlashPageInfo(iPhysicalPage, out iFlashPageStart, out iFlashPageSize, out iFlashPageSpace))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                if (!m_DeviceProtocol.FlashErasePage(iPhysicalPage, out status) || status == 0)
                {
                    LogError("FlashErasePage failed");
                    return false;
                }

                uint iOffset = 0;
                while ((iBytesDone < image.Length) && (iOffset < iFlashPageSize))
                {
                    uint iBytesRemaining = (uint)image.Length - iBytesDone;
                    byte[] buffer = new byte[iFlashPageSpace];
                    for (int i = 0; i < buffer.Length; i++) buffer[i] = 0xff;
                    Array.Copy(image, iBytesDone, buffer, 0, (iBytesRemaining < iFlashPageSpace) ? iBytesRemaining : iFlashPageSpace);

                    if (!m_DeviceProtocol.FlashWrite(iPhysicalPage, iOffset, buffer, out status) || status == 0)
                    {
                        LogError("FlashWrite failed");
                        return false;
                    }

                    iOffset++;
                    iBytesDone += iFlashPageSpace;
                }

                iPhysicalPage++;
                ReportSectionProgress((int)(((100 - VERIFY_PERCENTAGE_MCU) * (long)iBytesDone) / image.Length));
            }

            return true;
        }
    }
}
