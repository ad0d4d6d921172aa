/*
 * Diagnostic test that reads the external flash's three-byte JEDEC identifier through the device
 * protocol, packs it into a number and looks it up in a table of recognised chips. Run passes the
 * read's result and status to ValidateOlympus first, then either throws with the id in hex when
 * the chip is unknown or writes the chip's description to the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Galmeria.Cosmos
{
    class OlympusExternalFlashVerify : OlympusTest, IDiagnosticsTest
    {
        Dictionary<uint, string> knownChips = new Dictionary<uint, string>()
        {
            {(0x20BA16), "External Flash: N25Q032A" },
            {(0xC22016), "External Flash: MX25L3233F" },
            {(0xBF2541), "External Flash: SST25VF016B" },
            {(0xBF2641), "External Flash: SST26VF016B" },
            {(0xBF2642), "External Flash: SST26VF032B" }
        };

        public OlympusExternalFlashVerify(OlympusDevice device)
            : base(device)
        {
        }

        public void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output)
        {
            byte[] jedec = new byte[3];
            byte[] jedec32 = new byte[4];
            uint jedecPart = 0;
            byte olympusStatus;

            ValidateOlympus(m_Device.GetOlympusProtocol().ExternalFlashReadJedec(out jedec, out olympusStatus), olympusStatus, 1);
            // jedec is back-to-front
            jedec32[0] = jedec[2];
            jedec32[1] = jedec[1];
            jedec32[2] = jedec[0];
            jedecPart = BitConverter.ToUInt32(jedec32, 0);

            if (!(knownChips.ContainsKey(jedecPart)))
            {
                throw new Exception("Received invalid jedec id from device: " + string.Format("#{0:X}", jedecPart));
            }

            output.WriteLine("Received identification, " + knownChips[jedecPart]);
        }

        public bool RequiresUserConfirm
        {
            get { return false; }
        }

        public void UserConfirm(bool value)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get { return "External Flash Verification"; }
        }
    }
}
