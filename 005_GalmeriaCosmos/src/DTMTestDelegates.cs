/*
 * Callback signatures for test responses. Each passes a status byte and the caller's Handle
 * object, and the end-test callback also delivers two result byte arrays.
 */
namespace Galmeria.Cosmos
{
    public delegate void DTMTestEndTestRsp(byte[] DTMTestResult1, byte[] DTMTestResult2, byte Status, object Handle);

    public delegate void DTMTestSetGeckoParametersRsp(byte Status, object Handle);

    public delegate void DTMTestStartRsp(byte Status, object Handle);

    public delegate void DTMTestStartRxTestRsp(byte Status, object Handle);

    public delegate void DTMTestStartTxTestRsp(byte Status, object Handle);

    public delegate void DTMTestStopRsp(byte Status, object Handle);
}
