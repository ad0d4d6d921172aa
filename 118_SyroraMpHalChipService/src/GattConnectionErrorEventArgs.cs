/*
 * Carries the details of a GATT connection error on a port: status code, description,
 * MediumService error id and a context string. Port and status code are fixed at construction,
 * while the other three can be changed later.
 */
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService
{
    class GattConnectionErrorEventArgs
    {
        public GattConnectionErrorEventArgs(string port, int gattStatusCode, string gattErrorDescription, MediumService.ErrorId errorId, string context)
        {
            Port = port;
            GattStatusCode = gattStatusCode;
            GattErrorDescription = gattErrorDescription;
            ErrorId = errorId;
            Context = context;
        }

        public string Port { get; }

        public int GattStatusCode { get; }

        public string GattErrorDescription { get; set; }

        public MediumService.ErrorId ErrorId { get; set; }

        public string Context { get; set; }
    }
}
