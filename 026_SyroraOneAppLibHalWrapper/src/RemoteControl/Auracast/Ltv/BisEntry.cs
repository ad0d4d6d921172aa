/*
 * Immutable record pairing an index with a list of BaseItem entries.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public sealed record BisEntry(int Index, List<BaseItem> Data);
