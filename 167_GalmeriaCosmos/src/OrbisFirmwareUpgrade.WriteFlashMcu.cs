using System;

namespace Galmeria.Cosmos
{
    partial class OrbisFirmwareUpgrade
    {
        /// <summary>
        /// Writes the controller image to internal flash from StartPage on, in the layout
        /// VerifyFlashMcu reads back: each page is erased, then written one program
        /// (bytesPerProgram bytes) at a time, the last one padded with 0xFF. Writing reports the
        /// part of the section below VERIFY_PERCENTAGE_MCU.
        /// </summary>
        private bool WriteFlashMcu(byte[] image, uint StartPage)
        {
            uint image_pos = 0;
            uint block_idx = StartPage;
            byte status;
            while (image_pos < image.Length)
            {
                uint bytesPerPage, programsPerPage, bytesPerProgram;
                if (!m_DeviceProtocol.FlashPageInfo(block_idx, out bytesPerPage, out programsPerPage, out bytesPerProgram))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                if (!m_DeviceProtocol.FlashErasePage(block_idx, out status) || status == 0)
                {
                    LogError("FlashErasePage failed");
                    return false;
                }

                uint page_pos = 0;
                while (image_pos < image.Length && page_pos < programsPerPage)
                {
                    uint bytesRemainingInImageFile = (uint)image.Length - image_pos;
                    byte[] dataBuffer = new byte[bytesPerProgram];
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        dataBuffer[i] = 0xff;
                    }
                    Array.Copy(image, image_pos, dataBuffer, 0, bytesRemainingInImageFile >= bytesPerProgram ? bytesPerProgram : bytesRemainingInImageFile);

                    if (!m_DeviceProtocol.FlashWrite(block_idx, page_pos, dataBuffer, out status) || status == 0)
                    {
                        LogError("FlashWrite failed");
                        return false;
                    }

                    page_pos++;
                    image_pos = image_pos + bytesPerProgram;
                }

                block_idx++;
                ReportSectionProgress((int)(((100 - VERIFY_PERCENTAGE_MCU) * (long)image_pos) / image.Length));
            }
            return true;
        }
    }
}
