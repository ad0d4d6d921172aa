/*
 * Declares direct test mode control for an RF test. Initialize takes five response objects, one
 * each for the stop, start, TX start, RX start and end-test commands. Each command returns a bool
 * and gives back an object handle through an out parameter. Reboot, pairing clearing and audio
 * output calls sit beside the test commands.
 */
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
    public interface IDeveloperAuroraRFTest
    {
        void Initialize(DTMTestStopRsp StopRsp, DTMTestStartRsp StartRsp, DTMTestStartTxTestRsp StartTxRsp, DTMTestStartRxTestRsp StartRxRsp, DTMTestEndTestRsp EndTestRsp);
        bool DTMStartTXTest(byte TxFrequency, byte PayloadLength, byte PayloadPattern, out object Handle);
        bool DTMStartRXTest(byte RxFrequency, out object Handle);
        bool DTMEndTest(out object Handle);
        bool DTMSetGeckoParameters(byte TxInfinite, byte RxInfinite, byte MaxPacketSize, byte TxRFBank, byte RxRFBank, byte[] AccessAddress, byte PreambleType, byte PreambleLength, byte PreamblePattern, byte ExternalPAPowerMode, out byte Status);
        bool DTMTestStart(out object Handle);
        bool DTMTestStop(out object Handle);
        bool RebootAurora();
        bool ClearBLEPairings();
        bool StartOBLEOutput(byte Content, byte Codec, byte Rate, byte Channels, out string StringStatus, out object Handle);
        bool StopOBLEOutput();
        bool AuroraWaitForReady(int NumberOfWaitForReadyRetries, int TimeBetweenRetries);
        bool CloseAuroraControl(out string Status);
    }
}
