/*
 * Reports an upload outcome as a success flag with an optional serial number and last core dump
 * id.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CoreDumps
{
    public sealed class UploadCoreDumpsResult
    {
        /// <summary>
        /// Both optional values default to null, so passing only false gives a failure with neither
        /// set.
        /// </summary>
        public UploadCoreDumpsResult(bool isSuccess,
                                     string hiSerialNumber = default,
                                     int? lastCoreDumpId = default)
        {
            this.IsSuccess = isSuccess;
            this.HiSerialNumber = hiSerialNumber;
            this.LastCoreDumpId = lastCoreDumpId;
        }

        public bool IsSuccess { get; }

        public string HiSerialNumber { get; }

        public int? LastCoreDumpId { get; }
    }
}
