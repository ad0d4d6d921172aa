/*
 * Builds a detection protocol chosen by whether the connection is wireless.
 */
namespace Syrora.MpHal.Ninjago.Logical.Detection
{
    internal interface IDetectionProtocolFactory
    {
        IDetectionProtocol Create(bool isWireless);
    }
}
