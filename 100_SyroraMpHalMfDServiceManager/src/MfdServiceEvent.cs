/*
 * Mutable data for one received event: its name, its output values keyed by name, and a byte
 * sequence number from 0 to 255.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public class MfdServiceEvent
{
    public string? Name { get; set; }

    public IReadOnlyDictionary<string, object>? Output { get; set; }

    public byte SequenceNumber { get; set; }
}
