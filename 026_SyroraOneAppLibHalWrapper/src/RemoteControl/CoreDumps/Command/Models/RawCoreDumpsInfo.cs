/*
 * Wraps a raw key/value map and reads the available core dump count and the last count from it as
 * nullable ints.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command.Models
{
    public sealed class RawCoreDumpsInfo
    {
        private readonly IDictionary<string, object> _rawData;
        public RawCoreDumpsInfo(IDictionary<string, object> rawData)
        {
            _rawData = rawData;
        }

        public int? AvailableCoreDumps => _rawData["available_core_dumps"] as int?;

        public int? LastCount => _rawData["last_count"] as int?;
    }
}
